/*
 * Declares client operations keyed by a string: looking up clients, storing access, version and
 * formula-date values, saving a client object, and reading or setting a per-key check.
 */
using System.Collections.Generic;

namespace wsTintometrico.Interface
{
    interface iClientes
    {
        List<clsClientes> getCliente(string sChave);
        bool setAcessos(string sChave, string sIdHD, string sLocal, string sData, string sHora);
        bool setVersao(string sChave, string sIdHD, string sSisColor, string sTintometrico, string sBanco);
        /// <summary>
        /// Takes setVersao's parameters plus three more strings, and also reports its outcome only
        /// as a bool.
        /// </summary>
        bool setVersaoSis(string sChave, string sIdHD, string sSisColor, string sTintometrico, string sBanco, string sSis, string sCpu, string sRes);

        bool setDataFormulas(string sChave, string dDataFormulas);

        clsClientes getClsCliente();

        bool setClientes(clsClientes clsCliente);

        bool GetVerIntegridade(string sChave);
        /// <summary>
        /// Pairs with GetVerIntegridade on the same key, but returns nothing, so callers get no
        /// success result.
        /// </summary>
        void SetVerIntegridade(string sChave);

    }
}
