/*
 * Declares a window that adds nothing to BaseWindow's behaviour.
 */
using UnityEngine;

public class PanelOverlapMenu  : BaseWindow
{
}
