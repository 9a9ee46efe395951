-- The tables that the game binds to its protocol rules.
local M = {}

function M.reset()
    M.log, M.last = {}, nil
    M.handler = {
        OnWriteTableStart = function(self) table.insert(M.log, "start") end,
        OnWriteTableEnd = function(self, t) table.insert(M.log, "end"); M.last = t end,
    }
    M.login, M.score, M.gameRoot, M.game = {}, {}, {}, {}
    M.send = { __ProtoKey = 0x0101010000000003, id = 258, name = "hé" }
    M.sendGame = { __ProtoKey = 0x0201010000000003, btCmd = 5, hp = -2, who = "z" }
    return M
end

function M.delivered(name)
    return table.concat(M.log, ","), M.last == M[name]
end

return M
