/*
 * Supplies the Name that FormDefaults shows in its title, plus a defaults key.
 */
namespace BelbeNix.BullCharts.Common;
public interface IDefaultSettings
{
    string Name { get; }
    string DefaultsRegKey { get; }
}
