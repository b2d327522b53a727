using System.Windows.Media;
using Solvelia.SSLVPN.Gui.Enumerations;

namespace Solvelia.SSLVPN.Gui.Entities;

/// <summary>
/// One badge of a connection: its kind, icon, tool tip, visibility and icon size.
/// </summary>
public record FlagItem(GeometryTypes Type, Geometry? Geometry, string ToolTip, bool IsVisible, double Size);
