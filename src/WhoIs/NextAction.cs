/*
 * Holds one bool callback and the value to pass it, so both can be stored now and invoked together
 * later.
 */
using System;
using UnityEngine;

namespace Template.WhoIs
{
    public class NextAction
    {
        public Action<bool> actionBool;

        public bool boolValue;
        public NextAction() { }
        public NextAction(Action<bool> action, bool value)
        {
            ClearActions();
            actionBool += action;
            boolValue = value;
        }

        public void ClearActions()
        {
            actionBool = null;
        }

        public void InvokeAction()
        {
            // Does nothing when no callback is set.
            actionBool?.Invoke(boolValue);
        }
    }
}
