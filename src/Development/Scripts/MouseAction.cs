/*
 * Pairs a display name with a callback that takes a world position; the menus pass these to
 * DoMouseClickAction.
 */
using UnityEngine;
using System;

namespace DevelopmentMenu
{
    class MouseAction
    {
        public string name;
        public Action<Vector3> action;

        public MouseAction(string name, Action<Vector3> action)
        {
            this.name = name;
            this.action = action;
        }

    }
}
