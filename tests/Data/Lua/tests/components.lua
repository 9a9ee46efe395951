-- Callbacks that C# components call into Lua.
local M = { done = 0 }

function M.onRedPackDone()
    M.done = M.done + 1
end

return M
