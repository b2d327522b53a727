/*
 * Five constants, from START_LINE_GEOMETRY as zero through END_GEOMETRY as four.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

public enum PathGeometryTypes
{
  START_LINE_GEOMETRY,
  END_LINE_GEOMETRY,
  START_GEOMETRY,
  MIDDLE_GEOMETRY,
  END_GEOMETRY
}
