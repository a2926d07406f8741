/*
 * PBX model enumeration with explicit values, where Undefined is zero and the default.
 */
namespace Shared.Api.Requests.SystemInfo
{
    public enum PbxType
    {
        Undefined = 0,
        COMmander6000 = 1,
        COMmander6000RX = 2,
        COMpact5000 = 3,
        COMpact5000R = 4,
        COMpact4000 = 5,
        COMpact5200 = 6,
        COMpact5200R = 7,
        COMpact5500R = 8
    }
}
