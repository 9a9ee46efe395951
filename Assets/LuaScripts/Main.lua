-- The plainest entry script: LuaEngine runs this file, then calls its Main().
function Main()
    JalbeRix.UtilFunc.Log("Lua Main() ran")
end
