using UnityEngine;

namespace PriviZo.Model
{
    partial class ModelUtility
    {
    }
}
