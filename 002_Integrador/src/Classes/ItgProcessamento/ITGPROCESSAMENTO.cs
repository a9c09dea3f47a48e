/*
 * Reads and writes ITGPROCESSAMENTO rows. The lookup by request id goes through READ.Pesquisar.
 * The write hands the row to Utilitarios.Gravar inside the Oracle connection and transaction that
 * the caller passes in.
 */
using System;
using System.Data.OracleClient;
using System.Text;
using Utils.Classes;

namespace Integrador.Classes.ItgProcessamento
{
    public class ITGPROCESSAMENTO
    {
        #region GetItgProcessamentoFindByIdSolicitacao
        /// <summary>A linha de processamento da solicitação; null quando não há.</summary>
        public DsITGPROCESSAMENTO.ITGPROCESSAMENTORow GetItgProcessamentoFindByIdSolicitacao(string idSolicitacao, string connectionString)
        {
            using (DsITGPROCESSAMENTO.ITGPROCESSAMENTODataTable dt = new DsITGPROCESSAMENTO.ITGPROCESSAMENTODataTable())
            {
                // campos
                READ.CamposPesq2 cp = new READ.CamposPesq2(1);
                // READ trims NomeCampo, so the padding spaces disappear and the condition becomes
                // "IDSOLICITACAO = ?".
                cp.ListaCampos[0].NomeCampo = " IDSOLICITACAO ";
                cp.ListaCampos[0].NomeParametro = " IdSolicitacao ";
                cp.ListaCampos[0].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq._igual;
                // An empty or null idSolicitacao drops the only filter, so the query reads every
                // processing row and the method returns the first one.
                cp.ListaCampos[0].ValorPesquisa = idSolicitacao;

                StringBuilder campos = new StringBuilder();
                campos.AppendLine("IDPROCESSAMENTO, IDSOLICITACAO ");

                Utils.Classes.READ.Pesquisar(dt, "ITGPROCESSAMENTO", cp, campos.ToString(), null, null, connectionString);

                // There is no ORDER BY, so when several rows match, the database decides which one
                // comes first.
                return dt.Count > 0 ? dt[0] : null;
            }
        }
        #endregion

        #region Gravar
        /// <summary>Grava na conexão e transação de quem chama; na inclusão a chave vem da sequência.</summary>
        public string Gravar(DsITGPROCESSAMENTO.ITGPROCESSAMENTORow dr, AcoesPagina acao, OracleConnection cnx, OracleTransaction tran)
        {
            try
            {
                return Utilitarios.Gravar(null, dr, acao, cnx, tran);
            }
            catch (Exception err)
            {
                // Callers receive a plain Exception with only the message, so the original
                // exception type can't be caught.
                throw new Exception(err.Message);
            }
        }
        #endregion
    }
}
