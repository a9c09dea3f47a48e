/*
 * Calls the Integrador detail class directly against the Oracle test data to count the passengers
 * of one vehicle's trip inside a time window.
 */
using System;
using System.Configuration;
using System.Linq;
using Integrador.Classes.ItgSolicitacaoDet8;
using Xunit;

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
            // Vehicle 1234 in the 08:00 to 08:30 window gives a single row with 5 passengers; the
            // same day's 09:00 to 09:30 window gives none, so only validations inside the window
            // count.
            var viagem = det8.GetQuantidadePassageirosViagemProdata(1234, new DateTime(2026, 1, 15, 8, 0, 0),
                                                                    new DateTime(2026, 1, 15, 8, 30, 0), ConnectionStringOracle);
            var linha = Assert.Single(viagem.Rows.Cast<DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CUNSULTA_PRODATARow>());
            Assert.Equal(5m, linha.QTDE_PASSAGEIROS);
            Assert.Equal("VIACAO TESTE", linha.NOME_EMPRESA);

            Assert.Empty(det8.GetQuantidadePassageirosViagemProdata(1234, new DateTime(2026, 1, 15, 9, 0, 0),
                                                                   new DateTime(2026, 1, 15, 9, 30, 0), ConnectionStringOracle).Rows);
        }
    }
}
