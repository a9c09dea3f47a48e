/*
 * Counts rows over tables reached through the PRODATA database link, reads ITGSOLICITACAODET8 rows
 * and saves a filled table. The count query is written as an inline subquery and handed to
 * READ.Pesquisar, while the read filters by request id through a single search field. Gravar hands
 * the table to Utilitarios.Gravar on the connection and transaction the caller passes in, so
 * commit and rollback stay with the caller.
 */
using System;
using System.Data.OracleClient;
using System.Text;
using System.Web;
using Utils.Classes;

namespace Integrador.Classes.ItgSolicitacaoDet8
{
    public class ITGSOLICITACAODET8
    {
        #region GetQuantidadePassageirosViagemProdata
        public DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CUNSULTA_PRODATADataTable GetQuantidadePassageirosViagemProdata(
            decimal veiculo, DateTime dataHoraInicio, DateTime dataHoraFim, string connectionString)
        {
            using (DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CUNSULTA_PRODATADataTable dt = new DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CUNSULTA_PRODATADataTable())
            {
                // No search fields are declared because every filter for this query is written
                // into the subquery text below.
                READ.CamposPesq2 cp = new READ.CamposPesq2(0);

                StringBuilder campos = new StringBuilder();
                campos.AppendLine("TB.CODIGO_EMPRESA, TB.NOME_EMPRESA, TB.VEICULO_LINHA, TB.QTDE_PASSAGEIROS ");

                // tabelas
                StringBuilder tabela = new StringBuilder();

                // The whole SELECT is wrapped in parentheses and aliased TB so it can be passed
                // where a table name is expected; the column list above reads its aliased columns.
                tabela.AppendLine(" (");
                tabela.AppendLine(" SELECT CU.CU_TPID AS CODIGO_EMPRESA,");
                tabela.AppendLine("        TP.TP_DESC AS NOME_EMPRESA,");
                tabela.AppendLine("        LM.LM_DESCSHORT AS VEICULO_LINHA,");
                tabela.AppendLine("        COUNT(*) AS QTDE_PASSAGEIROS");
                tabela.AppendLine(" FROM CARDUSAGEVALIDPASSENGERS@PRODATA CU");
                tabela.AppendLine(" INNER JOIN USAGEDATATRIPMT@PRODATA UDTM ON CU.UDTM_ID = UDTM.UDTM_ID");
                tabela.AppendLine(" INNER JOIN USAGEDATASERVICE@PRODATA UDS ON UDTM.UDS_ID = UDS.UDS_ID");
                tabela.AppendLine(" INNER JOIN USAGEDATAFILE@PRODATA UDF ON UDS.UDF_ID = UDF.UDF_ID");
                tabela.AppendLine(" INNER JOIN LINEDETAILS@PRODATA LD ON CU.LD_ID = LD.LD_ID");
                tabela.AppendLine(" INNER JOIN LINEMT@PRODATA LM ON LD.LM_ID = LM.LM_ID");
                tabela.AppendLine(" INNER JOIN TRANSPORTPROVIDERS@PRODATA TP ON CU.CU_TPID = TP.TP_ID");
                tabela.AppendLine(" WHERE CU.CUT_ID = 1 AND CU.BS_ID IN (0, 1, 6) AND (CU.CU_PARTFARESEQNBR = 1 OR CU.CU_PARTFARESEQNBR IS NULL)");
                
                // AppendFormat adds no line break, so the leading spaces here, in the next
                // fragment and in the GROUP BY line are what keep the SQL tokens apart.
                tabela.AppendFormat("   AND CU.CU_VEHID = {0}", veiculo);
                // BETWEEN includes both ends, and each bound is rendered down to minutes, so a
                // start of 14:30 ends up as '... 14:30' inside TO_DATE.
                tabela.AppendFormat("   AND CU.CU_DATETIME BETWEEN TO_DATE('{0}', 'DD/MM/YYYY HH24:MI:SS') AND TO_DATE('{1}', 'DD/MM/YYYY HH24:MI:SS')",
                    dataHoraInicio.ToString("dd/MM/yyyy HH:mm"), dataHoraFim.ToString("dd/MM/yyyy HH:mm"));

                // One row comes back for each provider, provider name, vehicle and line short
                // description, and COUNT(*) gives the number of matched rows in that group.
                tabela.AppendLine(" GROUP BY CU.CU_TPID, TP.TP_DESC, CU.CU_VEHID, LM.LM_DESCSHORT");
                tabela.AppendLine(" ) TB");


                Utils.Classes.READ.Pesquisar(dt, tabela.ToString(), cp, campos.ToString(), null, null, connectionString);


                return dt;
            }
        }
        
        #endregion

        #region GetItgSolicitacaoDet8
        public DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CONSULTADataTable GetItgSolicitacaoDet8(
            string idSolicitacao, string connectionString)
        {
            using (DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CONSULTADataTable dt = new DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CONSULTADataTable())
            {
                
                // campos
                READ.CamposPesq2 cp = new READ.CamposPesq2(1);
                cp.ListaCampos[0].NomeCampo = " IDSOLICITACAO ";
                cp.ListaCampos[0].NomeParametro = " IdSolicitacao ";
                // The id arrives as a string but is declared as an integer field and compared for
                // equality.
                cp.ListaCampos[0].TipoCampo = READ.DomTipoCampo._inteiro;
                cp.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq._igual;
                cp.ListaCampos[0].ValorPesquisa = idSolicitacao;
                
                StringBuilder campos = new StringBuilder();
                // The CASE maps SITUACAO 1 to 'CONFORMIDADE' and any other value, null included,
                // to 'NÃO CONFORMIDADE'.
                campos.AppendLine("IDSOLICITACAO, NUMEROLINHA, CODIGO_EMPRESA, NOME_EMPRESA, VEICULO_LINHA, CODIGO_VEICULO, DATA, PARTIDA, CHEGADA, QTDE_PASSAGEIROS, SITUACAO, CASE WHEN SITUACAO = 1 THEN 'CONFORMIDADE' ELSE 'NÃO CONFORMIDADE' END NOME_SITUACAO ");


                Utils.Classes.READ.Pesquisar(dt, "ITGSOLICITACAODET8", cp, campos.ToString(), "NUMEROLINHA", null, connectionString);


                return dt;
            }
        }
        #endregion


        #region Gravar
        public void Gravar(DsITGSOLICITACAODET8.ITGSOLICITACAODET8DataTable dt, OracleConnection cnx, OracleTransaction tran)
        {
            try
            {
                Utilitarios.Gravar(dt, cnx, tran);
            }
            catch (Exception err)
            {
                // Callers receive a plain Exception that carries only the original message, so
                // they cannot catch by the original exception type.
                throw new Exception(err.Message);
            }
        }
        #endregion
    }
}
