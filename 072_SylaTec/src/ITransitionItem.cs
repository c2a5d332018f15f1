/*
 * An item transition from one BaseInstance to another over a given time and position offset, with
 * Stop.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace SylaTec
{
    public interface ITransitionItem
    {
        bool DoTransition(BaseInstance fromItem, BaseInstance toItem, float transitionTime, Vector3 fromItemPositionOffset);

        void Stop();
    }
}
