/*
 * Plain record tying a Command to an index, an untyped payload and a head-tag flag; the
 * constructor stores all four exactly as passed, with no checks.
 */
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public class CommandData
    {
        public int index;
        public Command command;
        public object data;
        public bool isHeadtag;

        public CommandData(int index, Command command, object data, bool isHeadtag)
        {
            this.index = index;
            this.command = command;
            this.data = data;
            this.isHeadtag = isHeadtag;
        }

    }
}
