/*
 * Names a button's navigation direction; NotDefined, the zero value, is the default.
 */
using UnityEngine;

namespace ETFXPEL
{
    public enum ButtonTypes
    {
        NotDefined,
        Previous,
        Next
    }
}
