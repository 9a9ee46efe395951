-- Sends each kind of request through JalbeRix.Http and keeps what the callbacks get.
local M = { results = {} }
local H = JalbeRix.Http

local function keep(name)
    return function(text, res) M.results[name] = tostring(res) .. "|" .. tostring(text) end
end

function M.send(kind, url, form, file, timeout)
    local cb = keep(kind)
    if kind == "get" then H.Get(url, cb, timeout)
    elseif kind == "post" then H.Post(url, form, cb)
    elseif kind == "put" then H.PostPut(url, "put-body", cb, timeout)
    elseif kind == "json" then H.PostJson(url, '{"a":1}', cb)
    elseif kind == "upload" then H.UploadByPut(url, "image/png", "\1\2\3", cb, timeout)
    elseif kind == "file" then H.UploadFile(url, "text/plain", file, cb)
    end
end

function M.result(kind)
    local r = M.results[kind]
    M.results[kind] = nil
    return r
end

return M
