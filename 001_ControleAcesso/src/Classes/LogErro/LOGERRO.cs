/*
 * Records one error-log entry: it builds a single typed row from the given details and passes it
 * to the shared Utilitarios.Gravar insert routine, using the connection string named
 * ConnectionStringOracleProvider.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Data.OleDb;
using Utils.Classes;

namespace ControleAcesso.Classes.LogErro
{
    public class LOGERRO
    {
        public void Inserir(DateTime dataHora, decimal idEmpresa, decimal idUsuario, String siglaModulo, 
                            decimal idFuncionalidade, String estacaoTrabalho, String url, String metodo,
                            String logErro, String detalhe)
        {
            try
            {
                DsLOGERRO.LOGERRODataTable tabela = new DsLOGERRO.LOGERRODataTable();
                // The leading 0 fills the row's first column, and the remaining arguments follow
                // in column order.
                DsLOGERRO.LOGERRORow linha = tabela.AddLOGERRORow(0, dataHora, idEmpresa, idUsuario, siglaModulo, idFuncionalidade,
                                                                  estacaoTrabalho, url, metodo, logErro, detalhe);
                Utilitarios.Gravar(null, linha, AcoesPagina.Incluir, ConfigurationManager.ConnectionStrings["ConnectionStringOracleProvider"].ConnectionString);

            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new Exception that carries only the original
                // message.
                throw new Exception(ex.Message);
            }
        }
    }
}
