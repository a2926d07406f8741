using System;
using System.Collections.Generic;
using Shared.Utils;
using System.Json;
using System.Linq;
using static Shared.Utils.DictionaryExtensions;
using static Shared.Utils.Optional;
using static Shared.Utils.RequestUtils;

namespace Shared.Data
{
    /// <summary>
    /// Describes the server.
    /// </summary>
    public class ServerInfo
    {
        /// <summary>
        /// Gets or sets the host name of the server.
        /// </summary>
        public string Host { get; set; }
        /// <summary>
        /// Gets or sets the port of the server.
        /// </summary>
        public int? Port { get; set; }
        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the name of the PBX.
        /// </summary>
        public string PbxName { get; set; }
        /// <summary>
        /// Gets or sets the selected user.
        /// </summary>
        public UserInfo User { get; set; }
        /// <summary>
        /// Gets or sets the folder associated with the server.
        /// </summary>
        public RelativePath Folder { get; set; }
        /// <summary>
        /// Gets the URL of the server.
        /// </summary>
        public Uri Uri => TryGetUri(Host, Port);
        /// <summary>
        /// Gets the URL of the server, or null if one could not be constructed.
        /// </summary>
        public static Uri TryGetUri(string host, int? port)
        {
            if (host != null && port.HasValue)
            {
                try
                {
                    return new UriBuilder("https", host, port.Value).Uri;
                }
                catch (ArgumentException)
                {
                }
                catch (FormatException)
                {
                }
            }
            return null;
        }
        /// <summary>
        /// Converts this instance to JSON.
        /// </summary>
        public JsonObject ToJson()
        {
            var state = new JsonState(new JsonObject(), this, Folder.WorkingDirectory) { Host = NotNull(Host), Port = ToOptional(Port), Name = NotNull(Name), PbxName = NotNull(PbxName), Users = NotEmpty<IEnumerable<UserInfo>>(Users) };
            state.UserIndex = ToOptional(Users.IndexOf(User)).If(i => i >= 0);
            state.Folder = NotNull(Folder.Subpath);
            return state.Json;
        }
        /// <summary>
        /// Converts a JSON object to a server description.
        /// </summary>
        public static ServerInfo FromJson(JsonObject value, string workingDirectory)
        {
            var server = new ServerInfo();
            var state = new JsonState(value, server, workingDirectory);
            server.Host = (string)state.Host;
            server.Port = state.Port.ToNullable();
            server.Name = (string)state.Name;
            server.PbxName = (string)state.PbxName;
            server.Users.AddRange(state.Users.OrDefault(Enumerable.Empty<UserInfo>()));
            server.User = (UserInfo)state.UserIndex.If(i => i >= 0 && i < server.Users.Count).Map(i => server.Users[i]);
            server.Folder = new RelativePath { WorkingDirectory = workingDirectory, Subpath = (string)state.Folder };
            return server;
        }
        /// <summary>
        /// Gets the users associated with the server.
        /// </summary>
        public List<UserInfo> Users { get; } = new List<UserInfo>();
        private class JsonState
        {
            private readonly ServerInfo m_server;
            private readonly string m_workingDirectory;
            public JsonObject Json { get; }
            public JsonState(JsonObject value, ServerInfo server, string workingDirectory)
            {
                Json = value;
                m_server = server;
                m_workingDirectory = workingDirectory;
            }
            public Optional<string> Host { get => GetOptionalString(Json, hostMapping); set => SetOptionalString(Json, hostMapping, value); }
            public Optional<int> Port { get => GetOptionalInt(Json, portMapping); set => SetOptionalInt(Json, portMapping, value); }
            public Optional<string> Name { get => GetOptionalString(Json, nameMapping); set => SetOptionalString(Json, nameMapping, value); }
            public Optional<string> PbxName { get => GetOptionalString(Json, pbxNameMapping); set => SetOptionalString(Json, pbxNameMapping, value); }
            public Optional<IEnumerable<UserInfo>> Users { get => Json.GetOptional(usersMapping).Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => UserInfo.FromJson(v, m_server, m_workingDirectory))); set => Json.SetOptional(usersMapping, value.Map(a => new JsonArray(a.Select(v => v.ToJson())))); }
            public Optional<int> UserIndex { get => GetOptionalInt(Json, userIndexMapping); set => SetOptionalInt(Json, userIndexMapping, value); }
            public Optional<string> Folder { get => GetOptionalString(Json, folderMapping); set => SetOptionalString(Json, folderMapping, value); }

            #region mappings

            // ReSharper disable MemberHidesStaticFromOuterClass
            private static readonly string hostMapping = nameof(Host);
            private static readonly string portMapping = nameof(Port);
            private static readonly string nameMapping = nameof(Name);
            private static readonly string pbxNameMapping = nameof(PbxName);
            private static readonly string usersMapping = nameof(Users);
            private static readonly string userIndexMapping = nameof(UserIndex);
            private static readonly string folderMapping = nameof(Folder);

            #endregion
        }
    }
    /// <summary>
    /// Describes a user associated with the server.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Associates the user with a server.
        /// </summary>
        public UserInfo(ServerInfo server)
        {
            Server = server;
        }
        /// <summary>
        /// Gets the server the user is associated with.
        /// </summary>
        public ServerInfo Server { get; }
        /// <summary>
        /// Gets or sets the user of the PBX server.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Gets or sets the password of the PBX server.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Gets the credentials to authenticate using HTTP Basic Auth.
        /// </summary>
        public System.Net.NetworkCredential Credentials => (UserName != null && Password != null) ? new System.Net.NetworkCredential(UserName, Password) : null;
        /// <summary>
        /// Gets or sets the phone to initiate call-through to.
        /// </summary>
        public string CallThroughNumber { get; set; }
        /// <summary>
        /// Gets or sets the PIN to use for call-through functionality.
        /// </summary>
        public string Pin { get; set; }
        /// <summary>
        /// Gets the string to call the specified number using call-through.
        /// </summary>
        /// <param name="number">The number to call.</param>
        public string TryGetCallThrough(string number)
        {
            if (CallThroughNumber != null && Pin != null)
            {
                return CallNumber.Normalize(CallThroughNumber) + "," + Pin + "*," + CallNumber.Normalize(number);
            }
            return null;
        }
        /// <summary>
        /// Gets the folder to retrieve files from.
        /// </summary>
        public RelativePath Folder { get; set; }
        /// <summary>
        /// Gets or sets whether the password is saved.
        /// </summary>
        public bool SaveCredentials { get; set; }
        /// <summary>
        /// Converts this instance to JSON.
        /// </summary>
        public JsonObject ToJson()
        {
            var state = new JsonState(new JsonObject()) { Folder = NotNull(Folder.Subpath), UserName = NotNullOrWhiteSpace(UserName), CallThroughNumber = NotNullOrWhiteSpace(CallThroughNumber) };
            Cipher.Encrypt(SelectIfSet(new[]
            {
                new Cipher.Transformation(Pin, v => state.Pin = v).ToOptional(),
                SaveCredentials ? new Cipher.Transformation(Password, v => state.Password = v).ToOptional() : default(Optional<Cipher.Transformation>)
            }));
            return state.Json;
        }
        /// <summary>
        /// Converts a JSON object to a user description.
        /// </summary>
        public static UserInfo FromJson(JsonObject value, ServerInfo server, string workingDirectory)
        {
            var state = new JsonState(value);
            var user = new UserInfo(server) { Folder = new RelativePath { WorkingDirectory = workingDirectory, Subpath = (string)state.Folder }, UserName = (string)state.UserName, CallThroughNumber = (string)state.CallThroughNumber };
            Cipher.Decrypt(new[]
            {
                new Cipher.Transformation(state.Password.Value, v => user.Password = (string)v),
                new Cipher.Transformation(state.Pin.Value, v => user.Pin = (string)v)
            });
            user.SaveCredentials = user.Password != null && user.UserName != null;
            return user;
        }
        private class JsonState
        {
            public JsonObject Json { get; }
            public JsonState(JsonObject value)
            {
                Json = value;
            }
            public Optional<string> UserName { get => GetOptionalString(Json, userNameMapping); set => SetOptionalString(Json, userNameMapping, value); }
            public Optional<string> Password { get => GetOptionalString(Json, passwordMapping); set => SetOptionalString(Json, passwordMapping, value); }
            public Optional<string> CallThroughNumber { get => GetOptionalString(Json, callThroughNumberMapping); set => SetOptionalString(Json, callThroughNumberMapping, value); }
            public Optional<string> Pin { get => GetOptionalString(Json, pinMapping); set => SetOptionalString(Json, pinMapping, value); }
            public Optional<string> Folder { get => GetOptionalString(Json, folderMapping); set => SetOptionalString(Json, folderMapping, value); }

            #region mappings
            private static readonly string userNameMapping = nameof(UserName);
            private static readonly string passwordMapping = nameof(Password);
            private static readonly string callThroughNumberMapping = nameof(CallThroughNumber);
            private static readonly string pinMapping = nameof(Pin);
            private static readonly string folderMapping = nameof(Folder);
            #endregion
        }
    }
}
