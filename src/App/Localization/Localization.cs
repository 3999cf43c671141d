// The program names this namespace (SnapDupView.cs); nothing in it is used.
namespace App.Localization
{
}
