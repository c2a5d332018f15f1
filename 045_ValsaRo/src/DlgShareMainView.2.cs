using UnityEngine;

namespace ValsaRo
{
    class DlgShareMainView : DlgBase
    {
    }
}
