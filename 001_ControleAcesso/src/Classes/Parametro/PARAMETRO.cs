/*
 * Reads rows of the PARAMETRO table through READ.Pesquisar, matching company, module acronym,
 * group, year, name and id exactly. GetParametro returns the whole filtered table ordered by
 * NOMEPARAMETRO. GetValorParametro keeps only the first row of that table, so when several rows
 * match, the alphabetically first name decides the value.
 */
using System;
using System.Configuration;
using Utils.Classes;

namespace ControleAcesso.Classes.Parametro
{
    /// <summary>
    /// Pesquisa os parâmetros guardados por empresa e módulo.
    /// </summary>
    public class PARAMETRO
    {
        public DsPARAMETRO.PARAMETRODataTable GetParametro(string idEmpresa, string sigla, string grupoParametro,
                                                           string ano, string nomeParametro, string idParametro)
        {
            try
            {
                DsPARAMETRO.PARAMETRODataTable dtParametro = new DsPARAMETRO.PARAMETRODataTable();
                // Position i in nomes, valores and tipos must describe the same column, and
                // CamposPesq2 must be sized to that count. An empty or null argument drops its
                // filter, so passing only idEmpresa and sigla returns every parameter of that
                // module.
                READ.CamposPesq2 cpParametro = new READ.CamposPesq2(6);
                string[] nomes = { "IDEMPRESA", "SIGLA", "GRUPOPARAMETRO", "ANO", "NOMEPARAMETRO", "IDPARAMETRO" };
                string[] valores = { idEmpresa, sigla, grupoParametro, ano, nomeParametro, idParametro };
                // Company, year and id are Numerico, so READ binds them as decimal when they parse
                // and as text otherwise.
                READ.DomTipoCampo[] tipos = { READ.DomTipoCampo.Numerico, READ.DomTipoCampo.Caracter, READ.DomTipoCampo.Caracter,
                                              READ.DomTipoCampo.Numerico, READ.DomTipoCampo.Caracter, READ.DomTipoCampo.Numerico };
                for (int i = 0; i < nomes.Length; i++)
                {
                    cpParametro.ListaCampos[i].NomeCampo = nomes[i];
                    cpParametro.ListaCampos[i].NomeParametro = nomes[i];
                    cpParametro.ListaCampos[i].TipoCampo = tipos[i];
                    cpParametro.ListaCampos[i].TipoPesquisa = READ.DomTipoPesq.IgualA;
                    cpParametro.ListaCampos[i].ValorPesquisa = valores[i];
                }

                READ.Pesquisar(dtParametro, "PARAMETRO", cpParametro,
                    "IDPARAMETRO, IDEMPRESA, SIGLA, GRUPOPARAMETRO, NOMEPARAMETRO, VALORPARAMETRO, ANO",
                    "NOMEPARAMETRO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtParametro;
            }
            catch (Exception ex)
            {
                // A missing ConnectionString entry or a database error reaches callers as a plain
                // Exception carrying only the message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// O valor do primeiro parâmetro encontrado, ou texto vazio quando não há nenhum.
        /// </summary>
        public string GetValorParametro(string idEmpresa, string sigla, string grupoParametro, string ano,
                                        string nomeParametro, string idParametro = null)
        {
            DsPARAMETRO.PARAMETRODataTable dtParametro = GetParametro(idEmpresa, sigla, grupoParametro, ano, nomeParametro, idParametro);
            // An empty result and a NULL VALORPARAMETRO both give string.Empty, so callers can't
            // tell them apart.
            if (dtParametro.Rows.Count == 0 || dtParametro[0].IsVALORPARAMETRONull())
                return string.Empty;
            return dtParametro[0].VALORPARAMETRO;
        }
    }
}
