-- A Lua-scripted component that records each message it hears.
local M = {}
local names = { "Awake", "Start", "Update", "FixedUpdate", "OnGUI", "OnEnable", "OnDisable", "OnDestroy",
    "OnApplicationFocus", "OnApplicationPause", "OnApplicationQuit" }

function M.new()
    local t = { calls = {} }
    for _, name in ipairs(names) do
        t[name] = function(self, arg)
            if self.calls[#self.calls] ~= name then
                table.insert(self.calls, arg == nil and name or name .. "=" .. tostring(arg))
            end
            self.bound = self.gameObject ~= nil and self.transform ~= nil and self.behaviour ~= nil
        end
    end
    M.last = t
    return t
end

function M.calls()
    return table.concat(M.last.calls, ","), M.last.bound
end

function M.libs()
    local json = require("cjson")
    local t = json.decode(json.encode({ a = 1, list = { 1, 2, "x" } }))
    return bit.band(0xF0, 0x3C), bit.lshift(1, 4), t.a, #t.list, t.list[3]
end

return M
