/*
 * Reads rows of the RECPOS_CAIXA_FCHT_TIT table whose CAIXA_FCHT_TIT_ID equals the given id into a
 * typed DataTable. It builds a one-field filter, a column list and a FROM clause as text, and then
 * hands them to READ.Pesquisar together with the connection string named "ConnectionString" from
 * the application configuration.
 */
using System.Text;
using Utils.Classes;
using System.Configuration;

namespace Integrador.Classes.RecPosCaixaFchtTit
{
    public class RECPOS_CAIXA_FCHT_TIT
    {
        public DsRECPOSCAIXAFCHTIT.RECPOS_CAIXA_FCHT_TITDataTable GetBoletoPosById(string id)
        {
            using (DsRECPOSCAIXAFCHTIT.RECPOS_CAIXA_FCHT_TITDataTable tabela =
                new DsRECPOSCAIXAFCHTIT.RECPOS_CAIXA_FCHT_TITDataTable())
            {
                // A single search field: the id string is passed unchanged as the value, typed as
                // an integer and compared for equality, bound as parameter caixa_fcht_tit_id.
                READ.CamposPesq2 Campos = new READ.CamposPesq2(1);

                Campos.ListaCampos[0].NomeCampo = "T.CAIXA_FCHT_TIT_ID";
                Campos.ListaCampos[0].NomeParametro = "caixa_fcht_tit_id";
                Campos.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Inteiro;
                Campos.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.Igual;
                Campos.ListaCampos[0].ValorPesquisa = id;

                StringBuilder _SelectCols = new StringBuilder();
                // Every column but the last ends with a comma, so a new column must keep this
                // pattern for the list to stay valid SQL.
                _SelectCols.AppendLine("T.CAIXA_FCHT_TIT_ID, ");
                _SelectCols.AppendLine("T.CAIXA_FCHT_ID, ");
                _SelectCols.AppendLine("T.DATAGERACAO, ");
                _SelectCols.AppendLine("T.DATAEMISSAO, ");
                _SelectCols.AppendLine("T.DATAVENCIMENTO, ");
                _SelectCols.AppendLine("T.VALORTX, ");
                _SelectCols.AppendLine("T.VALOR, ");
                _SelectCols.AppendLine("T.LINHA_DIGITAVEL, ");
                _SelectCols.AppendLine("T.CODIGO_BARRA_NUMERICO, ");
                _SelectCols.AppendLine("T.CAMINHO_BOLETO, ");
                _SelectCols.AppendLine("T.PAGO, ");
                _SelectCols.AppendLine("T.DATAPAGAMENTO, ");
                _SelectCols.AppendLine("T.DATABAIXA, ");
                _SelectCols.AppendLine("T.IDENTIFICADOR, ");
                _SelectCols.AppendLine("T.IDENTIFICADORPGTO, ");
                _SelectCols.AppendLine("T.VALORPAGO, ");
                _SelectCols.AppendLine("T.IDTITULO ");

                StringBuilder _SelectFrom = new StringBuilder();
                // The alias T matches the prefix used in the columns and the filter.
                _SelectFrom.AppendLine("RECPOS_CAIXA_FCHT_TIT T ");

                // If the configuration has no "ConnectionString" entry, the indexer returns null
                // and reading .ConnectionString throws before any query runs.
                READ.Pesquisar(tabela, _SelectFrom.ToString(), Campos, _SelectCols.ToString(), "T.CAIXA_FCHT_TIT_ID",
                   null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return tabela;
            }
        }
    }
}
