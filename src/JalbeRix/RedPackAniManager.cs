/*
 * Hands out RedPackAni objects, reusing a finished one after Clear. Otherwise it creates and keeps
 * a new one, so the pool grows past its initial capacity of 5.
 */
using UnityEngine;
using System.Collections.Generic;
using JalbeRix;

namespace JalbeRix
{
public class RedPackAniManager
{
    List<RedPackAni> aniPool = new List<RedPackAni>(5);

    public RedPackAni GetAni()
    {  

        foreach (var ele in aniPool)
        {
            if (ele.CheckActive())
            {
                ele.Clear();
                return ele;
            }
        }

        RedPackAni temp = new RedPackAni();
        aniPool.Add(temp);
        return temp;
    }
}
}
