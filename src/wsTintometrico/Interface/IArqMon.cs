using System.Collections.Generic;
using wsTintometrico.Classes;

namespace wsTintometrico.Interface
{
    interface iArqMon
    {
        List<ArqMon> GetArqMon();

        ArqMon GetClsArqMon();
    }
}
