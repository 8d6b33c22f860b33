/*
 * Entity states numbered one to five, passed to IPersistRepository.Attach to set state.
 */
namespace Ghost.Core.Enums
{
    public enum EntityStatus
    {
        Added = 1,
        Deleted = 2,
        Detached = 3,
        Modified = 4,
        Unchanged = 5
    }
}
