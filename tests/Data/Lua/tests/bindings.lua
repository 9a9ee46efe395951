-- Calls the wraps the way game scripts do.
local M = {}
local U = JalbeRix.UtilFunc

function M.util(go, trans, file)
    local r = {}
    r.int, r.float, r.long = U.Int("42"), U.Float(2.5), U.Long(9007199254740993)
    r.rand, r.uid = U.Random(1, 2), U.Uid("item_42")
    r.time, r.timestr = U.GetTime(), U.GetTimeStr()
    r.md5, r.md5file = U.md5("abc"), U.md5file(file)
    r.readOnly = select(2, pcall(function() U.DataPath = "x" end))
    r.content, r.data = U.AppContentPath(), U.DataPath
    r.childOfGo, r.childOfTrans = U.Child(go, "a/b"), U.Child(trans, "b")
    r.peer, r.noPeer = U.Peer(trans, "sibling"), U.Peer(go, "missing")
    r.missing = U.Child(go, "a/zzz")
    r.comp = U.AddComponent(go, "UnityEngine", "SphereCollider")
    r.prefab = U.LoadPrefab("ui/panel")
    r.material = U.LoadAssetAtDetailPath("mats/red", typeof("UnityEngine.Material"))
    r.wrongType = U.LoadAssetAtDetailPath("mats/red", typeof("UnityEngine.TextAsset"))
    U.AddClick(go, function(g) M.clicked = g end)
    U.Log("from lua log"); U.LogWarning("from lua warning"); U.LogError("from lua error")
    U.ClearChild(trans)
    U.ClearMemory()
    r.instance = U.New()
    return r
end

function M.clickedWith() return M.clicked end

function M.quit() U.QuitGame() end

function M.bignumbers()
    local G = JalbeRix.GetDetailString
    local product = G.GetListMultiply(G.GetBigInteger("25", 4), G.PowInt(10, 3))
    return tostring(product), G.GetUsefulString("1", 3), #G.GetBytes("héllo"), tostring(G.PowInt(0, 0)),
        G.GetUsefulString("7", 250)
end

function M.ik(ik, right)
    ik.weight = 0.25
    ik.rightHandFollowObj = right
    return ik.weight
end

function M.loader()
    return MyGLoader.New()
end

function M.errors(go)
    local results = {}
    for _, f in ipairs({
        function() return U.ClearChild("not a transform") end,
        function() return U.Child(5, "a") end,
        function() return U.Random("x", 1) end,
        function() return U.AddComponent(go, "UnityEngine", "NoSuchType") end,
        function() return JalbeRix.GetDetailString.GetListMultiply(1, 2) end,
    }) do
        local ok, err = pcall(f)
        table.insert(results, ok and "ok" or err)
    end
    return table.concat(results, "|")
end

return M
