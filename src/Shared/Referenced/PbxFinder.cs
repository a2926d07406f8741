using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Shared.Referenced
{
    /// <summary>
    /// Finds the PBXs in the local network: sends one search datagram and collects the answers.
    /// </summary>
    public static class PbxFinder
    {
        /// <summary>
        /// A PBX which has answered the search.
        /// </summary>
        public struct Result
        {
            public Result(IPAddress address)
            {
                Address = address;
            }

            /// <summary>
            /// Gets the address the PBX has answered from.
            /// </summary>
            public IPAddress Address { get; }
        }

        /// <summary>
        /// Environment variable naming the search endpoint (host:port) instead of the local broadcast.
        /// </summary>
        private static readonly string endPointVariable = "FMC_PBX_FINDER";
        private static readonly int searchPort = 8719;
        private static readonly byte[] searchMessage = Encoding.ASCII.GetBytes("FMC_PBX_SEARCH");
        private static readonly byte[] answerPrefix = Encoding.ASCII.GetBytes("FMC_PBX");

        /// <summary>
        /// Searches the PBXs which answer within <paramref name="timeout"/>, one result per address; empty on an error (never throws).
        /// </summary>
        public static async Task<IEnumerable<Result>> FindPbxAsync(TimeSpan timeout)
        {
            try
            {
                var setting = Environment.GetEnvironmentVariable(endPointVariable);
                var endPoint = string.IsNullOrWhiteSpace(setting)
                    ? new IPEndPoint(IPAddress.Broadcast, searchPort)
                    : await ParseEndPointAsync(setting.Trim());
                var results = new List<Result>();

                using (var client = new UdpClient(endPoint.AddressFamily))
                {
                    client.EnableBroadcast = endPoint.Address.Equals(IPAddress.Broadcast);
                    await client.SendAsync(searchMessage, searchMessage.Length, endPoint);

                    var timeoutTask = Task.Delay(timeout);
                    while (true)
                    {
                        var receive = client.ReceiveAsync();
                        if (await Task.WhenAny(receive, timeoutTask) != receive)
                        {
                            break;
                        }

                        var answer = await receive;
                        var address = answer.RemoteEndPoint.Address;
                        if (answer.Buffer.Take(answerPrefix.Length).SequenceEqual(answerPrefix) && !results.Any(r => r.Address.Equals(address)))
                        {
                            results.Add(new Result(address));
                        }
                    }
                }

                return results;
            }
            catch (Exception)
            {
                return Enumerable.Empty<Result>();
            }
        }

        private static async Task<IPEndPoint> ParseEndPointAsync(string value)
        {
            var separator = value.LastIndexOf(':');
            var host = value.Substring(0, separator);
            var port = int.Parse(value.Substring(separator + 1));
            if (IPAddress.TryParse(host, out var address))
            {
                return new IPEndPoint(address, port);
            }

            var addresses = await Dns.GetHostAddressesAsync(host);
            return new IPEndPoint(addresses.First(a => a.AddressFamily == AddressFamily.InterNetwork), port);
        }
    }
}
