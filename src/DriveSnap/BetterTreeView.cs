/*
 * A TreeView subclass that declares no members of its own.
 */
using System;
using System.Windows.Forms;

namespace DriveSnap
{
    public class BetterTreeView : TreeView
    {
    }
}
