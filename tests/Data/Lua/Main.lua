-- Entry script of the tests' bundles: counts the boots and where they came from.
boot = boot or { count = 0 }
function Main()
    boot.count = boot.count + 1
    boot.from = "streaming"
    JalbeRix.UtilFunc.Log("test Main ran " .. boot.count)
end
