/*
 * Searches collection boxes in ITGCAIXACOLETA through READ.Pesquisar, using the caller's
 * connection string and ordering by DESCRICAO.
 */
using System.Text;
using Utils.Classes;

namespace Integrador.Classes.ItgCaixaColeta
{
    public class ITGCAIXACOLETA
    {
        #region GetItgCaixaColeta
        /// <summary>Caixas coleta pelos filtros informados (filtro vazio é ignorado), por descrição.</summary>
        public DsITGCAIXACOLETA.ITGCAIXACOLETADataTable GetItgCaixaColeta(string idCaixaCol, string idCaixa, string descricao,
            string idEmpresa, string idDepartamento, string situacao, string connectionString)
        {
            using (DsITGCAIXACOLETA.ITGCAIXACOLETADataTable dt = new DsITGCAIXACOLETA.ITGCAIXACOLETADataTable())
            {
                // campos
                READ.CamposPesq2 cp = new READ.CamposPesq2(6);
                string[] nomes = { "IDCAIXACOL", "IDCAIXA", "DESCRICAO", "IDEMPRESA", "IDDEPARTAMENTO", "SITUACAO" };
                string[] valores = { idCaixaCol, idCaixa, descricao, idEmpresa, idDepartamento, situacao };
                for (int i = 0; i < nomes.Length; i++)
                {
                    cp.ListaCampos[i].NomeCampo = nomes[i];
                    cp.ListaCampos[i].NomeParametro = nomes[i];
                    // DESCRICAO is the only text column and uses Contem, so "caixa" is bound as
                    // '%caixa%' in a LIKE. The other five columns are equality filters, which READ
                    // binds as decimal when they parse.
                    cp.ListaCampos[i].TipoCampo = nomes[i] == "DESCRICAO" ? READ.DomTipoCampo.Caracter : READ.DomTipoCampo._inteiro;
                    cp.ListaCampos[i].TipoPesquisa = nomes[i] == "DESCRICAO" ? READ.DomTipoPesq.Contem : READ.DomTipoPesq._igual;
                    cp.ListaCampos[i].ValorPesquisa = valores[i];
                }

                StringBuilder campos = new StringBuilder();
                // AppendLine leaves a line break before FROM in the SELECT text, where whitespace
                // does no harm.
                campos.AppendLine("IDCAIXACOL, IDCAIXA, DESCRICAO, IDEMPRESA, IDDEPARTAMENTO, SITUACAO ");

                Utils.Classes.READ.Pesquisar(dt, "ITGCAIXACOLETA", cp, campos.ToString(), "DESCRICAO", null, connectionString);

                return dt;
            }
        }
        #endregion
    }
}
