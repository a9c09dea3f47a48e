/*
 * Queries and saves integration requests in ITGSOLICITACAO. Both lookups pass their filters to
 * READ.Pesquisar and share the column list from Campos, which also adds DESCSITUACAO by
 * translating the numeric situation in SQL. GetItgSolicitacao takes the connection string named
 * ConnectionString from the configuration. The find method takes its connection string from the
 * caller, and Gravar takes an open connection and transaction.
 */
using System;
using System.Configuration;
using System.Data.OracleClient;
using System.Globalization;
using System.Text;
using Utils.Classes;

namespace Integrador.Classes.ItgSolicitacao
{
    public class ITGSOLICITACAO
    {
        #region GetItgSolicitacao
        /// <summary>
        /// Solicitações por código, layout, período (data inicial a partir de, data final até, no
        /// formato dd/MM/yyyy) e situação; filtro vazio é ignorado. A situação vem também por
        /// extenso em DESCSITUACAO.
        /// </summary>
        public DsITGSOLICITACAO.ITGSOLICITACAODataTable GetItgSolicitacao(string idSolicitacao, string idLayout,
            string dataInicial, string dataFinal, string situacao)
        {
            using (DsITGSOLICITACAO.ITGSOLICITACAODataTable dt = new DsITGSOLICITACAO.ITGSOLICITACAODataTable())
            {
                // campos
                READ.CamposPesq2 cp = new READ.CamposPesq2(5);
                cp.ListaCampos[0].NomeCampo = " IDSOLICITACAO ";
                cp.ListaCampos[0].NomeParametro = " IdSolicitacao ";
                cp.ListaCampos[0].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq._igual;
                cp.ListaCampos[0].ValorPesquisa = idSolicitacao;

                cp.ListaCampos[1].NomeCampo = " IDLAYOUT ";
                cp.ListaCampos[1].NomeParametro = " IdLayout ";
                cp.ListaCampos[1].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq._igual;
                cp.ListaCampos[1].ValorPesquisa = idLayout;

                // As datas são comparadas como texto AAAAMMDD.
                cp.ListaCampos[2].NomeCampo = " TO_CHAR(DATAINICIAL, 'YYYYMMDD') ";
                cp.ListaCampos[2].NomeParametro = " DataInicial ";
                cp.ListaCampos[2].TipoCampo = READ.DomTipoCampo.Caracter;
                // MaiorIgual on the start date plus MenorIgual on the end date keeps a request
                // only when its whole period lies inside the given range: it must start on or
                // after dataInicial and end on or before dataFinal.
                cp.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.MaiorIgual;
                // The input is parsed as pt-BR, meaning day/month/year, and text that doesn't
                // parse throws FormatException before any query runs. yyyyMMdd has fixed-width
                // year, month and day in that order, so comparing the strings follows calendar
                // order.
                cp.ListaCampos[2].ValorPesquisa = string.IsNullOrEmpty(dataInicial) ? null : DateTime.Parse(dataInicial, CultureInfo.GetCultureInfo("pt-BR")).ToString("yyyyMMdd");

                cp.ListaCampos[3].NomeCampo = " TO_CHAR(DATAFINAL, 'YYYYMMDD') ";
                cp.ListaCampos[3].NomeParametro = " DataFinal ";
                cp.ListaCampos[3].TipoCampo = READ.DomTipoCampo.Caracter;
                cp.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.MenorIgual;
                cp.ListaCampos[3].ValorPesquisa = string.IsNullOrEmpty(dataFinal) ? null : DateTime.Parse(dataFinal, CultureInfo.GetCultureInfo("pt-BR")).ToString("yyyyMMdd");

                cp.ListaCampos[4].NomeCampo = " SITUACAO ";
                cp.ListaCampos[4].NomeParametro = " Situacao ";
                cp.ListaCampos[4].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[4].TipoPesquisa = READ.DomTipoPesq._igual;
                cp.ListaCampos[4].ValorPesquisa = situacao;

                // Ordered by IDSOLICITACAO descending, so the highest codes come first.
                Utils.Classes.READ.Pesquisar(dt, "ITGSOLICITACAO", cp, Campos(), "IDSOLICITACAO DESC", null,
                                             ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dt;
            }
        }
        #endregion

        #region GetItgSolicitacaoFindByIdSolicitacao
        /// <summary>A solicitação do código (e do usuário, quando informado); null quando não há.</summary>
        public DsITGSOLICITACAO.ITGSOLICITACAORow GetItgSolicitacaoFindByIdSolicitacao(string idSolicitacao, string idUsuario, string connectionString)
        {
            using (DsITGSOLICITACAO.ITGSOLICITACAODataTable dt = new DsITGSOLICITACAO.ITGSOLICITACAODataTable())
            {
                // campos
                READ.CamposPesq2 cp = new READ.CamposPesq2(2);
                cp.ListaCampos[0].NomeCampo = " IDSOLICITACAO ";
                cp.ListaCampos[0].NomeParametro = " IdSolicitacao ";
                cp.ListaCampos[0].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq._igual;
                cp.ListaCampos[0].ValorPesquisa = idSolicitacao;

                cp.ListaCampos[1].NomeCampo = " IDUSUARIO ";
                cp.ListaCampos[1].NomeParametro = " IdUsuario ";
                cp.ListaCampos[1].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq._igual;
                // An empty idUsuario drops this filter and the request is found by code alone.
                // When a user is given, a request registered to another user returns null.
                cp.ListaCampos[1].ValorPesquisa = idUsuario;

                Utils.Classes.READ.Pesquisar(dt, "ITGSOLICITACAO", cp, Campos(), null, null, connectionString);

                return dt.Count > 0 ? dt[0] : null;
            }
        }
        #endregion

        /// <summary>Situações: 0 cancelada, 1 enviada, 2 processando, 3 pronta, 4 erro.</summary>
        private static string Campos()
        {
            StringBuilder campos = new StringBuilder();
            // The trailing comma is required because the CASE expression on the next line is the
            // last selected column.
            campos.AppendLine("IDSOLICITACAO, IDLAYOUT, DATAINICIAL, DATAFINAL, IDUSUARIO, DATAREGISTRO, SITUACAO, DATASITUACAO, PARAMETRO, DESCERRO, ");
            // A SITUACAO outside 0 to 4 matches no WHEN, and with no ELSE the DESCSITUACAO value
            // comes back NULL.
            campos.AppendLine("CASE SITUACAO WHEN 0 THEN 'CANCELADA' WHEN 1 THEN 'ENVIADA' WHEN 2 THEN 'PROCESSANDO' WHEN 3 THEN 'PRONTA' WHEN 4 THEN 'ERRO' END DESCSITUACAO ");
            return campos.ToString();
        }

        #region Gravar
        /// <summary>
        /// Grava na conexão e transação de quem chama; na inclusão a chave vem da sequência.
        /// Retorna o código da solicitação.
        /// </summary>
        public string Gravar(DsITGSOLICITACAO.ITGSOLICITACAORow dr, AcoesPagina acao, OracleConnection cnx, OracleTransaction tran)
        {
            try
            {
                return Utilitarios.Gravar(null, dr, acao, cnx, tran);
            }
            catch (Exception err)
            {
                // The error is rethrown as a plain Exception carrying only the message, so the
                // original type of a database or sequence error is lost.
                throw new Exception(err.Message);
            }
        }
        #endregion
    }
}
