-- The table bound to hear platform messages.
local M = {}

function M.reset()
    M.log = {}
    M.handler = { OnPlatformMsg = function(self, code, json) table.insert(M.log, code .. ":" .. json) end }
    return M.handler
end

function M.log_()
    return table.concat(M.log, ",")
end

return M
