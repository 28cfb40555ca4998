// Stand-in for the host's adapter contracts (IUserAdapter, IPatientAdapter, IVaccinoAdapter).
using System;
using System.Collections.Generic;
using Beans;

namespace MilleBridge.Adapter.Interface
{
    public interface IUserAdapter<T>
    {
        T GetUserFromId(string idUtente);
    }

    public interface IPatientAdapter<T>
    {
        T GetPatientFromId(string idPaziente);

        /// <summary>The patient with this codice fiscale, preferring one held by the user.</summary>
        T GetPatientFromCF(string idUtente, string codiceFiscale);
    }

    public interface IVaccinoAdapter<T>
    {
        T GetVaccinoByID(string idVaccino, string idPaziente);

        List<T> GetVaccinoByPatient(string idPaziente, DateTime? dataRegistrazione, TipoEstrazioneVaccino tipo);

        void Insert(List<T> vaccini, bool sovrascrivi);

        void SetInformazioniAggiuntiveVaccino(string idPaziente, string idVaccino, string sitoInoculo, string viaDiSomministrazione,
            string campagnaVaccinale, string percorsoVaccinale, string altraInformazione, string anamnesi, string codicePip,
            string codiceIstatLuogo, string codiceDistrettoLuogo, bool oscurato);
    }
}
