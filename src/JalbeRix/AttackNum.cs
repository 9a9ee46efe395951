/*
 * Shows one floating combat number in a FairyGUI component. The constructor creates the component
 * once from a package and adds it under the parent. Init places the component over a world
 * position, sets its text and color and plays a transition. When the transition ends, PlayComplete
 * hides the component and hands the node to playComplete so it can be reused. Destroy disposes the
 * component, and the node cannot be used after that.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace JalbeRix
{
    class AttackNum
    {
        public delegate void PlayFinishCallback(AttackNum node);
        /// <summary>
        /// Indexed by colorIndex in Init; index 0 is fully transparent, and an index outside 0–5
        /// throws.
        /// </summary>
        private static List<Color> NumColorList = new List<Color>()
        {
            new Color(0,0,0,0),
            new Color(255 / 255f, 244 / 255f, 0 / 255f),
            new Color(255 / 255f, 76 / 255f, 101 / 255f),
            new Color(0 / 255f, 232 / 255f, 255 / 255f),
            new Color(17 / 255f, 255 / 255f, 0 / 255f),
            new Color(255 / 255f, 146 / 255f, 50 / 255f),
        };
        private GComponent ui = null;
        public PlayFinishCallback playComplete = null;
        private string textName = null;
        private string animName = null;
        private float scale = 1f;

        public AttackNum(GComponent parent, string packageName, string componentName, string textName, string animName, float scale)
        {
            this.scale = scale;
            this.textName = textName;
            this.animName = animName;

            ui = UIPackage.CreateObject(packageName, componentName).asCom;
            parent.AddChild(ui);
        }

        public void Init(Vector3 pos, int colorIndex, string attack)
        {
            pos.y += 18; //+18是因为中心点并不是血条的位置,因为血条的原点不是保持不变地的，所以只能再血条高度的基础上进行修正
            // ConvertCoordinates receives a copy of pos that already includes the 18-unit raise
            // above.
            ConvertCoordinates(pos);
            ui.visible = true;
            GTextField AttackNumText = ui.GetChild(textName).asTextField;

            AttackNumText.text = attack;
            AttackNumText.color = NumColorList[colorIndex];
            // PlayComplete runs when the transition ends; the scale is applied right after
            // playback starts.
            ui.GetTransition(animName).Play(PlayComplete);
            ui.SetScale(scale, scale);
        }

        private void PlayComplete()
        {
            ui.visible = false;
            if (playComplete != null)
            {
                playComplete(this);
            }
        }

        /// <summary>
        /// 世界坐标转屏幕坐标
        /// </summary>
        /// <param name="pos"></param>
        private void ConvertCoordinates(Vector3 pos)
        {
            // Each axis gets an offset from UtilFunc.Random(-15, 15), which spreads out numbers
            // shown at the same point.
            Vector3 vec = GameLuaWrappers.WorldPosToScreenPos(pos);

            if (ui != null)
                ui.SetXY(vec.x + UtilFunc.Random(-15, 15), vec.y + UtilFunc.Random(-15, 15)) ;
        }

        public void Destroy()
        {
            ui.Dispose();
            ui = null;
            playComplete = null;
        }
    }
}
