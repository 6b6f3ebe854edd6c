/*
 * Region roles: inclusion, exclusion or priority, valued zero to two.
 */
namespace DxPlay
{
    public enum VideoRegionType
    {
        Inclusion,
        Exclusion,
        Priority
    }
}
