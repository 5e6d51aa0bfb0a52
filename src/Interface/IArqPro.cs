/*
 * Declares the queries for ArqPro records: lists by date and origin or by four string keys,
 * checksum lookups, a DataSet by date, and a maximum date.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace wsTintometrico.Interface
{
    interface IArqPro
    {
        List<ArqPro> GetArqPro(string sData, string sOrigem);
        List<ArqPro> GetArqProEspec(string sCodigo, string sDiluido, string sOrigem, string sPRG);

        /// <summary>
        /// Takes the same four keys as GetArqProEspec plus a checksum, and returns one object
        /// rather than a list.
        /// </summary>
        ArqProCheckSum GetArqProCheckSum(string sCodigo, string sDiluido, string sOrigem, string sPRG, string sCheckSum);
        List<ArqProCheckSum> GetArqProCheckSumAll(int iInicial, int iFinal);

        DataSet GetArqProDS(string sData);
        DateTime GetArqProDataMax();

        ArqPro GetClsArqPro();
    }
}
