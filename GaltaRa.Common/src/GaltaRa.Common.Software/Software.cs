/*
 * Names the software the common code knows; AIM is its only member.
 */
namespace GaltaRa.Common.Software
{
    public enum Software
    {
        AIM
    }
}
