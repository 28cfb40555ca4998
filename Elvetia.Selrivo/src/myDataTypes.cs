/*
 * Lists eight data categories; with no explicit values, they take integers 0 through 7 in order.
 */
namespace Elvetia.Selrivo
{
    public enum myDataTypes
    {
        AdiAdp,
        Accessi,
        Vaccini,
        Ppip,
        VisiteDomiciliari,
        Ricoveri,
        BilanciSalute,
        PattiAziendali
    };
}
