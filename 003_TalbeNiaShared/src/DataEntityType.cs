/*
 * Four entity kinds numbered from 1; each *_TYPE member aliases one of them.
 */
namespace TalbeNia.Shared
{
    public enum DataEntityType
    {
        NUMERIC = 1,
        BOOL = 2,
        LIST = 3,
        MASK = 4,

        NORMAL_TYPE = NUMERIC,
        BOOL_TYPE = BOOL,
        LIST_TYPE = LIST,
        MASK_TYPE = MASK
    }
}
