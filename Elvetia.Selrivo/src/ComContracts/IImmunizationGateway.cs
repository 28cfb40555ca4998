/*
 * Declares an internal contract with two calls: one returns a lot string for a vaccine and
 * patient, the other submits immunization XML with credentials and returns an int.
 */
namespace ComContracts
{
	internal interface IImmunizationGateway
	{
		string GetLotto(string CodiceMinsan, string codiceMwVaccino, string codiceAsl, string patientId, string userId);

		int SendPatientImmunizations(string mwXml, string patientId, string userId, string dataVaccinazione, string username, string password);
	}
}
