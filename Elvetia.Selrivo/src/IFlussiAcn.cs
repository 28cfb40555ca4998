/*
 * Declares two members: one returns a string from five strings, the other returns an int from six
 * strings.
 */
namespace Elvetia.Selrivo
{
    interface IFlussiAcn
    {
        string GetLotto(string CodiceMinsan, string codiceMwVaccino, string codiceAsl,string patientId, string userId);
        int SendPatientImmunizations(string mwXml,string patientId, string userId, string dataVaccinazione,string username,string password);
    }
}
