/*
 * Names the three supported operating system kinds.
 */
namespace WELTERIA.Core.Enums {
  public enum OsType {
    Windows,
    Linux,
    Mac
  };
}
