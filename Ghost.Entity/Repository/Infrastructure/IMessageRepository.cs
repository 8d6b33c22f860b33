/*
 * Read and persist repository contract for Message, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Messaging;

namespace Ghost.Repository.Infrastructure
{
    public interface IMessageRepository : IReadOnlyRepository<Message>, IPersistRepository<Message>
    {
    }
}
