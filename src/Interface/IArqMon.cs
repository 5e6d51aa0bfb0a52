/*
 * Declares internal access to ArqMon data as a list or as one instance.
 */
using System.Collections.Generic;

namespace wsTintometrico.Interface
{
    interface iArqMon
    {
        List<ArqMon> GetArqMon();

        ArqMon GetClsArqMon();
    }
}
