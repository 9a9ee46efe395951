/*
 * Pools AttackNum nodes that share one parent, one FairyGUI package and component, one text name,
 * one transition name and one scale. CreateAttackNumberNode takes the last pooled node, or makes a
 * new one, and starts it. A node is out of the pool while its transition plays, and PlayComplete
 * pushes it back when the transition ends. Clear destroys part of the idle pool, and Destroy
 * empties the pool and marks the manager as finished.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace JalbeRix
{
    public class AttackNumManager
    {
        private string packageName;
        private string componentName;
        private string textName;
        private string animName;
        private float scale = 1f;
        private GComponent parent = null;
        private List<AttackNum> nodes = null;

        public AttackNumManager(GComponent parent, string packageName, string componentName, string textName, string animName, float scale)
        {
            this.parent = parent;
            this.packageName = packageName;
            this.componentName = componentName;
            this.textName = textName;
            this.animName = animName;
            this.scale = scale;

            nodes = new List<AttackNum>();
        }

        /// <summary>
        /// 获得一个数字显示
        /// </summary>
        public void CreateAttackNumberNode(Vector3 pos, int colorIndex, string attack)
        {
            GetAttackNode().Init(pos, colorIndex, attack);
        }

        /// <summary>
        /// 获得一个数字显示
        /// </summary>
        public void CreateAttackNumberNode(float x, float y, float z, int colorIndex, string attack)
        {
            CreateAttackNumberNode(new Vector3(x, y, z), colorIndex, attack);
        }

        private AttackNum GetAttackNode()
        {
            int count = nodes.Count;
            if (count > 0)
            {
                // Taking from the end makes the pool last-in first-out and avoids shifting the
                // list.
                var node = nodes[count - 1];
                nodes.RemoveAt(count - 1);
                return node;
            }
            else
            {
                // New nodes get PlayComplete as their finish callback, which is how they enter the
                // pool.
                return new AttackNum(parent, packageName, componentName, textName, animName, scale) { playComplete = PlayComplete };
            }
        }

        private void PlayComplete(AttackNum node)
        {
            // A node whose animation ends after Destroy has no pool to go back to.
            if (nodes == null)
            {
                node.Destroy();
                return;
            }
            nodes.Add(node);
        }

        /// <summary>
        /// 清理
        /// </summary>
        /// <param name="per">释放的比例</param>
        public void Clear(float per)
        {
            // Example: 10 pooled nodes and per 0.35 give count 3, and the loop runs len from 9
            // down to 7, destroying the last three nodes. A per of zero or less destroys nothing,
            // because the start index then lies past the end of the list.
            per = per > 1 ? 1 : per;
            int count = (int)(per * nodes.Count);
            count = count > nodes.Count ? nodes.Count : count;
            for (int i = nodes.Count - count, len = nodes.Count - 1; i <= len; len--)
            {
                nodes[len].Destroy();
                nodes[len] = null;
                nodes.RemoveAt(len);
            }
        }

        public void Destroy()
        {
            // Only idle nodes are destroyed here; nodes still playing are destroyed by
            // PlayComplete once nodes is null.
            Clear(1f);
            nodes = null;
            parent = null;
        }
    }
}
