using System;
using System.Windows.Forms;

namespace App.Archiving
{
    internal static class FormulaParser
    {
    }
}
