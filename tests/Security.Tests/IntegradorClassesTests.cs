extern alias seguranca;
using System;
using System.Configuration;
using System.Linq;
using Integrador.Classes.ItgSolicitacaoDet8;
using Xunit;
using OracleConnection = seguranca::System.Data.OracleClient.OracleConnection;

namespace Security.Tests
{
    public class IntegradorClassesTests
    {
        private static string ConnectionStringOracle
        {
            get { return ConfigurationManager.ConnectionStrings["ConnectionStringOracleProvider"].ConnectionString; }
        }

        [Fact]
        public void PassageirosDaViagem_ContaSoValidacoesDaJanela()
        {
            ITGSOLICITACAODET8 det8 = new ITGSOLICITACAODET8();
            var viagem = det8.GetQuantidadePassageirosViagemProdata(1234, new DateTime(2026, 1, 15, 8, 0, 0),
                                                                    new DateTime(2026, 1, 15, 8, 30, 0), ConnectionStringOracle);
            var linha = Assert.Single(viagem.Rows.Cast<DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CUNSULTA_PRODATARow>());
            Assert.Equal(5m, linha.QTDE_PASSAGEIROS);
            Assert.Equal("VIACAO TESTE", linha.NOME_EMPRESA);

            Assert.Empty(det8.GetQuantidadePassageirosViagemProdata(1234, new DateTime(2026, 1, 15, 9, 0, 0),
                                                                   new DateTime(2026, 1, 15, 9, 30, 0), ConnectionStringOracle).Rows);
        }

        [Fact]
        public void GravarDet8_NaTransacaoOracle_EConsultaComSituacao()
        {
            ITGSOLICITACAODET8 det8 = new ITGSOLICITACAODET8();
            decimal idSolicitacao = new Random().Next(100000, 999999);
            var tabela = det8.GetItgSolicitacaoDet8("-1", ConnectionStringOracle);
            var linhas = new DsITGSOLICITACAODET8().ITGSOLICITACAODET8;
            linhas.AddITGSOLICITACAODET8Row(idSolicitacao, 1, 10, "VIACAO TESTE", "L100", 1234, DateTime.Today,
                                            DateTime.Today.AddHours(8), DateTime.Today.AddHours(8.5), 5, 1);
            linhas.AddITGSOLICITACAODET8Row(idSolicitacao, 2, 10, "VIACAO TESTE", "L100", 1234, DateTime.Today,
                                            DateTime.Today.AddHours(9), DateTime.Today.AddHours(9.5), 0, 2);

            using (OracleConnection cnx = new OracleConnection(ConnectionStringOracle))
            {
                cnx.Open();
                var tran = cnx.BeginTransaction();
                det8.Gravar(linhas, cnx, tran);
                tran.Commit();
            }

            var gravadas = det8.GetItgSolicitacaoDet8(idSolicitacao.ToString(), ConnectionStringOracle);
            Assert.Equal(new[] { "CONFORMIDADE", "NÃO CONFORMIDADE" }, gravadas.Rows.Cast<DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CONSULTARow>().Select(l => l.NOME_SITUACAO).ToArray());
            Assert.Empty(tabela.Rows);
        }
    }
}
