-- The table bound to hear downloads.
local M = {}

function M.reset()
    M.log = {}
    local function keep(...) table.insert(M.log, table.concat({ ... }, " ")) end
    M.handler = {
        OnDownloadStart = function(self, path, length) keep("start", path, length) end,
        OnDownloadSuccess = function(self, path, length) keep("ok", path, length) end,
        OnDownloadFailure = function(self, path, code, message) keep("fail", path, code) end,
    }
    return M.handler
end

function M.log_()
    return table.concat(M.log, "\n")
end

return M
