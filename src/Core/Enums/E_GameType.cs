/*
 * Names five game kinds as enum values numbered from zero in declaration order.
 */
namespace launcher.Core.Enums
{
    enum E_GameType
    {
        eGTA_SA,
        eGTA_CRe,
        eGTA_CR7,
        eGTARmr,
        eGTAAz
    }
}
