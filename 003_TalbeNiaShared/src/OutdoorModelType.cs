/*
 * Outdoor model families with no explicit values, so each member's number is its position counted
 * from zero; inserting or reordering members shifts the numbers of all those after it, which
 * matters wherever the numbers are stored or compared.
 */
namespace TalbeNia.Shared
{
    public enum OutdoorModelType
    {
        Dvm_Geo,
        Mini_Dvm_Inverter_3HP,
        Mini_Dvm_Inverter_456HP,
        Mini_Dvm_Digital,
        Dvm_Slim_10HP,
        Dvm_Slim_568HP,
        Dvm_Water_20HP,
        Dvm_Water_6810HP,
        Dvm_Inverter,
        Dvmp,
        Dvmp2,
        Dvmp3_High,
        Dvmp3,
        Dvmp4_Up,
        Dvmp4,
        Dvm,
        Ehs,
        Fjmp,
        Fjm,
        Ghp_E,
        Ghp_D,
        Home_Dvm_23HP,
        Home_Dvm_5HP,
        Dvm_HR,
        Dvm_HR2,
        RacInverter_485,
        RacInverter_AC,
        CacInverter_2011,
        CacInverter,
        CacNonInverter,
        SuperFjm_3HP,
        SuperFjm_456HP
    }
}
