/*
 * Plain data shapes for the JSON hardware list: CPU, GPU and memory lists of name and score
 * entries.
 */
using Autofac;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace SylaTec
{
    internal class HardwareList
    {
        public List<Hardware> CPU;
        public List<Hardware> GPU;
        public List<Hardware> memory;
    }

    internal class Hardware
    {
        public string name;
        public float score;
    }
}
