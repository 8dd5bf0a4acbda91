/*
 * Reply type with no members, used by calls that expect no response data.
 */
namespace DalveTro.Common.Azure
{
    public class EmptyResponse
    {
    }
}
