namespace ComContracts
{
	internal interface IImmunizationGateway
	{
		/// <summary>
		/// All inputs are strings; the caller supplies formatting for dates and codes.
		/// </summary>
		string GetLotto(string person_id, string birth_date, string fiscal_code, string gender, string ateco_code);

		int SendPatientImmunizations(string certificate, string signature, string fiscal_code, string issued_date, string integrative_status, string activities);
	}
}
