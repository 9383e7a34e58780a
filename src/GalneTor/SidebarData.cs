/*
 * Data-only component whose inspector fields set up a sidebar: target node, template, reset
 * sprite, icon size limits, spacing, padding, names, scan-in delay and duration, and random
 * sounds. It has no methods.
 */
using UnityEngine;
using System;
using GalneTor;

namespace GalneTor
{
[DisallowMultipleComponent]
[Serializable]
public class SidebarData : MonoBehaviour {

    [Space(10)]
    public TargetNode targetNode;

    public Transform template;
    public Sprite spriteReset;

    [Space(10)]
    public string effectOnClickSidebar;
    public int maxIconWidth;
    public int maxIconHeight;
    [Space(10)]
    public int itemSpace = 10;
    public RectOffset padding;

    [Space(10)]
    public string iconListName;
    public string searchName;

    [Space(20)]
    public float delayScanIn = 0.5f;
    public float durationScanIn = 0.5f;

    public string iconName = "Icon";
    public string selectIcon = "SelectedIcon";

    [Space(10)]
    public bool useRandomSound = true;
    public string[] randomSounds;
}
}
