/*
 * Session contract: issue a command request that yields a stream, and close the session.
 */
using System.IO;
using System.Threading.Tasks;
using Shared.Api;

namespace Shared.Api
{
    public interface ISession
    {
        SessionRequest<Stream> RequestAsync(string command);

        Task Close(bool cancel);
    }
}
