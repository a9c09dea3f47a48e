using System;
using DevExpress.Web.ASPxGridView;

namespace Lib
{
    /// <summary>Foca a linha da grade cuja chave (KeyFieldName) tem o valor dado.</summary>
    public static class GridViewDX
    {
        public static void PosicionaLinha(ASPxGridView grade, object valorChave)
        {
            for (int i = 0; i < grade.VisibleRowCount; i++)
            {
                if (Convert.ToString(grade.GetRowValues(i, grade.KeyFieldName)) == Convert.ToString(valorChave))
                {
                    grade.FocusedRowIndex = i;
                    return;
                }
            }
        }
    }
}
