/*
 * Holds one grid row as thirteen read-only values of caller-chosen types, all set by the
 * constructor.
 */
namespace Elvetia.Selrivo
{
    /// <summary>
    /// A row of the observations grid. The property names are the grid's column names, which
    /// the cell handlers test.
    /// </summary>
    public class ObservationRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
    {
        /// <summary>
        /// Arguments are matched by position, so two swapped arguments of the same type compile and
        /// fill the wrong columns.
        /// </summary>
        public ObservationRow(T1 stato, T2 id, T3 error, T4 data, T5 codice, T6 descrizione, T7 categoria, T8 valore, T9 commento, T10 inErrore, T11 info_err, T12 xml, T13 visualizza)
        {
            Stato = stato;
            Id = id;
            // this. is needed where a parameter shares its property's name; without it the
            // parameter is assigned to itself and the property keeps its default.
            this.error = error;
            Data = data;
            Codice = codice;
            Descrizione = descrizione;
            Categoria = categoria;
            Valore = valore;
            Commento = commento;
            InErrore = inErrore;
            this.info_err = info_err;
            this.xml = xml;
            this.visualizza = visualizza;
        }

        public T1 Stato { get; }
        public T2 Id { get; }
        public T3 error { get; }
        public T4 Data { get; }
        public T5 Codice { get; }
        public T6 Descrizione { get; }
        public T7 Categoria { get; }
        public T8 Valore { get; }
        public T9 Commento { get; }
        public T10 InErrore { get; }
        public T11 info_err { get; }
        public T12 xml { get; }
        public T13 visualizza { get; }
    }
}
