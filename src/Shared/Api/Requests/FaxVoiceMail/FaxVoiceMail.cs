/*
 * Enumerations that describe fax and voicemail messages: storage type and status, fax sending
 * state, message kind and direction. Each enum's first member is its default zero value.
 */
namespace Shared.Api.Requests.FaxVoiceMail
{
    public enum FaxVoiceMailStorageType
    {
        Unknown,
        SDCard
    }

    public enum FaxVoiceMailStorageStatus
    {
        Available,
        Error,
        NotFound
    }

    public enum FaxState
    {
        Initializing,
        Waiting,
        Sending,
        Failed,
        Successful
    }

    public enum MessageType
    {
        Voicemail,
        Fax
    }

    public enum MessageDirection
    {
        Incoming,
        Outgoing
    }
}
