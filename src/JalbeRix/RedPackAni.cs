/*
 * Moves a group of FairyGUI components along curves from scattered points near a start position to
 * an end position. The calls go in the order CreateAni, SetParam, then Start. CreateAni adds count
 * copies under a parent, and SetParam places each one at a random point near the start. Start runs
 * a linear GTween from the start to the end, and every update moves each node along its own curve.
 * When the tween completes, the Lua callback runs once, the nodes are disposed and bFinish is set,
 * so RedPackAniManager can reuse the object.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using LuaInterface;
using System;
using JalbeRix;

namespace JalbeRix
{
public class RedPackAni
{
    List<GComponent> nodes = new List<GComponent>();
    List<Vector3> randomPosList = new List<Vector3>();
    int _radius = 0; //半径
    int _moveTime = 0; //时间
    Vector3 _startPos = Vector3.zero;
    Vector3 _endPos = Vector3.zero;
    float _maxDistance = 0.0f;
    bool bFinish = false;
    LuaFunction endCallback;

    public RedPackAni()
    {
        bFinish = false;
    }

    public void Clear()
    {
        foreach (var ele in nodes)
        {
            ele.Dispose();
        }
        nodes.Clear();
        randomPosList.Clear();
        _radius = 0;
        _moveTime = 0;
        _startPos = Vector3.zero;
        _endPos = Vector3.zero;
        _maxDistance = 0.0f;
        bFinish = false;
        // Kills tweens targeted at this object, since Start tags its tween with SetTarget(this).
        GTween.Kill(this);
    }

    
    //外部添加组件
    public RedPackAni CreateAni(GComponent parent,string packageName,string componentName, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GComponent gComp = UIPackage.CreateObject(packageName, componentName).asCom;
            gComp.visible = true;
            parent.AddChild(gComp);
            nodes.Add(gComp);
        }
        return this;
    }

    //设置红包参数
    public RedPackAni SetParam(Vector3 startPos, Vector3 endPos,int radius,int moveTime)
    {
        _radius = radius;
        _moveTime = moveTime;
        _startPos = startPos;
        _endPos = endPos;
        _maxDistance = Vector3.Distance(this._startPos, this._endPos);

        // A start and end at the same spot would make the division in OnAniUpdate divide by zero.
        // With 1, the progress stays 0 and the nodes stay at their random points.
        if (_maxDistance<=0)
        {
            _maxDistance = 1.0f;
        }

        randomPosList.Clear();
        foreach (var ele in nodes)
        {
            Vector3 pos = changeStartPos(startPos, radius);
            ele.position = pos;
            randomPosList.Add(pos);
        }
        return this;
    }

    public void Start(LuaFunction callBack)
    {
        endCallback = callBack;
        GTween.To(_startPos, _endPos, _moveTime).SetEase(EaseType.Linear).SetTarget(this).OnUpdate(OnAniUpdate).OnComplete(clean);
    }

    public void Start( )
    {
        GTween.To(_startPos, _endPos, _moveTime).SetEase(EaseType.Linear).SetTarget(this).OnUpdate(OnAniUpdate).OnComplete(clean);
    }

    void OnAniUpdate(GTweener tweener)
    {
        // Progress is the tween's distance from the start divided by the total distance, running
        // from 0 to 1 over the linear tween.
        float distance = Vector3.Distance(tweener.value.vec3, _startPos);
        float nowDistance = distance / _maxDistance;

        for (int i = 0; i < nodes.Count; i++)
        {
            Vector3 randomPos = randomPosList[i];
            // The nested Lerps form a quadratic Bezier curve from randomPos to _endPos, with
            // control point randomPos*4 - start*3, which is the random offset made four times
            // larger. Example: start 0, random 10 and end 100 on x give a control point of 40. At
            // a progress of 0.5 the node is at Lerp(25, 70, 0.5) = 47.5.
            Vector3 startPos = randomPos * 4 - this._startPos * 3;
            Vector3 endPos = _endPos;
            nodes[i].position = Vector3.Lerp(Vector3.Lerp(randomPos, startPos, nowDistance), Vector3.Lerp(startPos, endPos, nowDistance), nowDistance);
        }
    }

    void clean(GTweener tweener)
    {
        if (endCallback != null)
        {
            // The callback is called once and then disposed and cleared, so a later completion
            // does not call it again.
            endCallback.BeginPCall();
            endCallback.PCall();
            endCallback.EndPCall();
            endCallback.Dispose();
            endCallback = null;
        }
        foreach (var ele in nodes)
        {
            ele.Dispose();
        }
        nodes.Clear();
        randomPosList.Clear();
        bFinish = true;
    }

    //将开始的位置转为世界坐标随后再转为屏幕坐标
    Vector3 changeStartPos(Vector3 startPos, int radius)
    {
        // Random.Range with ints never returns the upper bound, so each axis gets an offset in
        // [-radius, radius), plus 10 on y. The point is moved in world space and then converted
        // back to screen space.
        Vector3 world_vec3 = GameLuaWrappers.ScreenPosToWorld(startPos.x, startPos.y, startPos.z) + new Vector3()
        {
            x = UnityEngine.Random.Range(-radius, radius),
            z = UnityEngine.Random.Range(-radius, radius),
            y = UnityEngine.Random.Range(-radius, radius)+10,
        };
        return GameLuaWrappers.WorldPosToScreenPos(world_vec3.x, world_vec3.y, world_vec3.z);
    }

    //是否激活
    public bool CheckActive()
    {
        // Returns true only after the tween has completed. RedPackAniManager treats that as free
        // for reuse.
        return bFinish;
    }

}
}
