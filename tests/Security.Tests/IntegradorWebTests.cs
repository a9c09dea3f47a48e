/*
 * Drives the running Integrador web application through Navegador as a logged-in user and checks
 * the pages' HTML, plus the ITGSOLICITACAO rows behind them through Banco.Escalar. Enviar fills
 * the request form and returns the new request id, read from the redirect to the query page. Botao
 * posts one grid button for a chosen row, and Situacao reads a request's status code. Processar
 * performs the processing step itself with the Integrador classes, so the detail popup has rows
 * and a CSV to show. The extern alias takes OracleConnection from the assembly aliased seguranca.
 */
extern alias seguranca;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Integrador.Classes.ItgSolicitacao;
using Integrador.Classes.ItgSolicitacaoDet8;
using Utils.Classes;
using Xunit;
using OracleConnection = seguranca::System.Data.OracleClient.OracleConnection;

namespace Security.Tests
{
    /// <summary>Início do Integrador, envio, consulta e detalhe de solicitações, pelo programa no ar.</summary>
    public class IntegradorWebTests
    {
        private const string PaginaSolicitacao = "/Integrador/WebForms/ItgSolicitacao/Solicitacao.aspx";
        private const string PaginaConsulta = "/Integrador/WebForms/ItgSolicitacao/ConsSolicitacao.aspx";

        private static string ConnectionStringOracle
        {
            get { return ConfigurationManager.ConnectionStrings["ConnectionStringOracleProvider"].ConnectionString; }
        }

        /// <summary>Entra pelo início do Integrador (que lê o login para a sessão) e abre a página.</summary>
        private static Navegador Entrar(string pagina)
        {
            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/Integrador/");
            navegador.Abrir(pagina);
            return navegador;
        }

        private static Dictionary<string, string> Campos(Navegador n, string layout, string inicio, string fim, string caixa)
        {
            // The keys are the posted field names that Nome returns for each control id.
            Dictionary<string, string> campos = new Dictionary<string, string> { { n.Nome("ddlTipoLayout"), layout },
                { n.Nome("txtDataIni"), inicio }, { n.Nome("txtDataFim"), fim } };
            // A null caixa leaves the combo out entirely, for layouts whose form has no
            // ddlCaixaColeta, while an empty string posts it blank.
            if (caixa != null)
                campos[n.Nome("ddlCaixaColeta")] = caixa;
            return campos;
        }

        /// <summary>Envia pela tela (escolhendo o layout antes, como o usuário) e devolve o código aberto na lista.</summary>
        private static decimal Enviar(Navegador n, string layout, string inicio, string fim, string caixa)
        {
            n.Abrir(PaginaSolicitacao);
            // Layout 2 gets no selection postback, so the form is taken to open on that layout;
            // any other layout first posts the list change so the form redraws its fields before
            // the values are sent.
            if (layout != "2")
                n.Postar(new Dictionary<string, string> { { "__EVENTTARGET", n.Nome("ddlTipoLayout") }, { n.Nome("ddlTipoLayout"), layout } });
            Dictionary<string, string> campos = Campos(n, layout, inicio, fim, caixa);
            campos[n.Nome("btnEnviar")] = "Enviar";
            n.Postar(campos);
            Assert.EndsWith(PaginaConsulta, n.Url.AbsolutePath);
            // If the redirect carries no Id parameter, the group value is empty and decimal.Parse
            // throws, failing the test at this point.
            return decimal.Parse(Regex.Match(n.Url.Query, "Id=(\\d+)").Groups[1].Value);
        }

        private static string Botao(Navegador n, string id, int linha = 0)
        {
            // The grid's posted value is the selected row index, 0 by default, and the button's
            // name posted with its id as value triggers that button's click.
            return n.Postar(new Dictionary<string, string> { { n.Nome("grdConsulta"), linha.ToString() }, { n.Nome(id), id } });
        }

        private static object Situacao(decimal id)
        {
            // The assertions compare this with decimal literals, so they rely on the status column
            // coming back boxed as decimal.
            return Banco.Escalar("SELECT SITUACAO FROM ITGSOLICITACAO WHERE IDSOLICITACAO = ?", id);
        }

        [Fact]
        public void Inicio_ComTicketMostraMenuDoIT_SemTicketVaiAoLogin()
        {
            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/Integrador/");
            // The seeded user's menu lists both Integrador pages and no ControleAcesso registry
            // page.
            Assert.Contains("href=\"" + PaginaSolicitacao + "\"", navegador.Html);
            Assert.Contains("href=\"" + PaginaConsulta + "\"", navegador.Html);
            Assert.DoesNotContain("ConsEmpresa.aspx", navegador.Html);

            // A consulta mostra o mesmo menu, e cada link dele abre a sua página.
            navegador.Abrir(PaginaConsulta);
            List<string> links = Regex.Matches(navegador.Html, "<a href=\"(/[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // The order is exact: the two Integrador pages, then the portal home and the login
            // page.
            Assert.Equal(new[] { PaginaSolicitacao, PaginaConsulta, "/ControleAcesso/Default.aspx", "/ControleAcesso/Login/Login.aspx" }, links);
            // Each link must answer 200 without a redirect, since the final path has to equal the
            // link itself.
            foreach (string link in links)
            {
                navegador.Abrir(link);
                Assert.Equal(System.Net.HttpStatusCode.OK, navegador.Status);
                Assert.Equal(link, navegador.Url.AbsolutePath);
            }

            // Outro usuário (sem itens do IT) no mesmo navegador tem o próprio menu, e a consulta o recusa.
            navegador.DefinirCookie(".SECURITYAUTH", Navegador.Autenticado("N", 2, "inativo").Cookie(".SECURITYAUTH"));
            navegador.Abrir("/Integrador/");
            Assert.DoesNotContain(PaginaSolicitacao, navegador.Html);
            navegador.Abrir(PaginaConsulta);
            Assert.Equal("/Integrador/Default.aspx", navegador.Url.AbsolutePath);
            Assert.Contains("alert('Acesso negado à página.');", navegador.Texto);

            Navegador anonimo = new Navegador();
            anonimo.Abrir("/Integrador/");
            Assert.EndsWith("/ControleAcesso/Login/Login.aspx", anonimo.Url.AbsolutePath);
        }

        [Fact]
        public void Enviar_Layout2_GravaSolicitacaoComParametroDaCaixaEProcessamento_EAbreNaLista()
        {
            Navegador navegador = Entrar(PaginaSolicitacao);
            // The layout list and the Caixa Coleta list are already filled on first load.
            Assert.Contains(">EXPORTACAO COLLECTOR TRANSNET<", navegador.Texto);
            Assert.Contains(">QUANTIDADE PASSAGEIROS VIAGEM<", navegador.Texto);
            Assert.Contains(">CAIXA COLETA 1<", navegador.Texto);

            decimal id = Enviar(navegador, "2", "01/01/2026", "31/01/2026", "1");

            Assert.Equal(1m, Situacao(id));
            // PARAMETRO is stored as @name=value pairs joined by semicolons: the chosen box, then
            // IDEMPRESA and IDDEPARTAMENTO, both 1 here.
            Assert.Equal("@IDCAIXACOLETA=1;@IDEMPRESA=1;@IDDEPARTAMENTO=1", Banco.Escalar("SELECT PARAMETRO FROM ITGSOLICITACAO WHERE IDSOLICITACAO = ?", id));
            // COUNT(*) goes through Convert.ToInt64 so the check does not depend on the numeric
            // type the driver returns.
            Assert.Equal(1L, Convert.ToInt64(Banco.Escalar("SELECT COUNT(*) FROM ITGPROCESSAMENTO WHERE IDSOLICITACAO = ?", id)));
            // One data-vi attribute means the list opened with exactly one row, the request just
            // sent.
            Assert.Equal(1, Regex.Matches(navegador.Html, "data-vi=").Count);
            Assert.Contains(">EXPORTACAO COLLECTOR TRANSNET<", navegador.Texto);
            Assert.Contains(">ENVIADA<", navegador.Texto);
        }

        [Fact]
        public void Enviar_CamposDoLayout_ObrigatoriosQueFaltamNaoGravam()
        {
            Navegador navegador = Entrar(PaginaSolicitacao);
            // MAX(IDSOLICITACAO) before and after shows that neither refused send added a request;
            // on an empty table both reads are null and still compare equal.
            object antes = Banco.Escalar("SELECT MAX(IDSOLICITACAO) FROM ITGSOLICITACAO");

            // Layout 2: a caixa coleta é obrigatória.
            Dictionary<string, string> campos = Campos(navegador, "2", "01/01/2026", "31/01/2026", "");
            campos[navegador.Nome("btnEnviar")] = "Enviar";
            navegador.Postar(campos);
            Assert.Contains("Preencha o(s) campo(s) obrigatório(s): Caixa Coleta.", navegador.Texto);

            // Layout 8: sem caixa coleta, com as duas datas; falta a data inicial.
            navegador.Postar(new Dictionary<string, string> { { "__EVENTTARGET", navegador.Nome("ddlTipoLayout") }, { navegador.Nome("ddlTipoLayout"), "8" } });
            // After the layout change the form has no Caixa Coleta control but keeps the end date
            // field.
            Assert.DoesNotContain("ddlCaixaColeta", navegador.Html);
            Assert.Contains("txtDataFim", navegador.Html);
            // Only these three fields are posted, with the start date blank.
            navegador.Postar(new Dictionary<string, string> { { navegador.Nome("txtDataIni"), "" }, { navegador.Nome("txtDataFim"), "31/01/2026" },
                                                              { navegador.Nome("btnEnviar"), "Enviar" } });
            Assert.Contains("Preencha o(s) campo(s) obrigatório(s): Data Inicial.", navegador.Texto);
            Assert.EndsWith(PaginaSolicitacao, navegador.Url.AbsolutePath);
            Assert.Equal(antes, Banco.Escalar("SELECT MAX(IDSOLICITACAO) FROM ITGSOLICITACAO"));
        }

        [Fact]
        public void Consultar_FiltraMostraSituacao_AtualizaCancelaERecusa()
        {
            Navegador navegador = Entrar(PaginaConsulta);
            // Two requests share layout and period; the first is then forced to status 4 in the
            // database, and the second keeps the status the send gave it.
            decimal erro = Enviar(navegador, "8", "02/02/2026", "03/02/2026", null);
            decimal enviada = Enviar(navegador, "8", "02/02/2026", "03/02/2026", null);
            Banco.Escalar("UPDATE ITGSOLICITACAO SET SITUACAO = 4 WHERE IDSOLICITACAO = ?", erro);

            // Pesquisa pelo layout, período e situação: só a que deu erro, em vermelho.
            navegador.Postar(new Dictionary<string, string> { { navegador.Nome("txtCodigo"), "" }, { navegador.Nome("ddlLayout"), "8" },
                { navegador.Nome("txtDataInicial"), "02/02/2026" }, { navegador.Nome("txtDataFinal"), "03/02/2026" },
                { navegador.Nome("rbSituacao"), "4" }, { navegador.Nome("btnPesquisar"), "Pesquisar" } });
            // Codes appear as cell text between > and <, which tells the two requests apart in the
            // HTML.
            Assert.Contains(">" + erro + "<", navegador.Html);
            Assert.DoesNotContain(">" + enviada + "<", navegador.Html);
            Assert.Matches("color:Tomato;[^>]*>ERRO<", navegador.Html);
            Assert.Contains(">QUANTIDADE PASSAGEIROS VIAGEM<", navegador.Texto);

            // Cancelar recusa a que não está enviada nem processando.
            Botao(navegador, "btnCancelar");
            // Botao uses row 0 by default, the only row the filter left, so the refusal concerns
            // the errored request, whose status stays 4.
            Assert.Contains("A solicitação deve estar com a situação ENVIADA ou PROCESSANDO para ser cancelada!", navegador.Texto);
            Assert.Equal(4m, Situacao(erro));

            // Pelo código: cancela a enviada (situação 0, sem linha de processamento) e o Detalhe a recusa.
            navegador.Postar(new Dictionary<string, string> { { navegador.Nome("txtCodigo"), enviada.ToString() }, { navegador.Nome("ddlLayout"), "" },
                { navegador.Nome("rbSituacao"), "" }, { navegador.Nome("btnPesquisar"), "Pesquisar" } });
            // Searching by code, with the layout and status filters cleared, leaves the sent
            // request as row 0.
            Botao(navegador, "btnCancelar");
            Assert.Equal(0m, Situacao(enviada));
            // After the cancel the request's status is 0 and no ITGPROCESSAMENTO row remains for
            // it.
            Assert.Equal(0L, Convert.ToInt64(Banco.Escalar("SELECT COUNT(*) FROM ITGPROCESSAMENTO WHERE IDSOLICITACAO = ?", enviada)));
            Assert.Contains(">CANCELADA<", navegador.Texto);
            Botao(navegador, "btnDetalhe");
            Assert.Contains("A solicitação deve estar com a situação igual a PRONTA ou ERRO!", navegador.Texto);

            // Atualizar repete a última pesquisa, com o que mudou no banco.
            Banco.Escalar("UPDATE ITGSOLICITACAO SET SITUACAO = 3 WHERE IDSOLICITACAO = ?", enviada);
            // The status is changed directly in the database, so the PRONTA shown after Atualizar
            // can only come from a new query.
            Botao(navegador, "btnAtualizar");
            Assert.Matches("color:PaleGreen;[^>]*>PRONTA<", navegador.Html);
            Assert.Equal(1, Regex.Matches(navegador.Html, "data-vi=").Count);
        }

        [Fact]
        public void DetalheLayout8_ProntaMostraLinhasEBaixaCsv_ErroMostraOTexto()
        {
            Navegador navegador = Entrar(PaginaConsulta);
            decimal pronta = Enviar(navegador, "8", "15/01/2026", "15/01/2026", null);
            decimal erro = Enviar(navegador, "8", "15/01/2026", "15/01/2026", null);
            // Processar marks the first request ready, with detail rows and a CSV file, and the
            // second as failed.
            string csv = Processar(pronta, erro);

            navegador.Postar(new Dictionary<string, string> { { navegador.Nome("txtCodigo"), pronta.ToString() }, { navegador.Nome("btnPesquisar"), "Pesquisar" } });
            Botao(navegador, "btnDetalhe");
            // The popup opens inside an iframe whose src is HTML-encoded in the markup, so it is
            // decoded before use, turning &amp; back into &.
            string popup = WebUtilityDecode(Regex.Match(navegador.Html, "<iframe[^>]*src=\"([^\"]*PopUpDetalheSolicitacaoDet8.aspx[^\"]*)\"").Groups[1].Value);
            Assert.Contains("Id=" + pronta, popup);

            navegador.Abrir(popup);
            Assert.Contains(">VIACAO TESTE<", navegador.Texto);
            Assert.Contains(">5<", navegador.Texto);
            Assert.Contains(">CONFORMIDADE<", navegador.Texto);
            // The Baixar postback returns the file content as the response body, which must equal
            // the CSV written by Processar.
            Assert.Equal(csv, navegador.Postar(new Dictionary<string, string> { { navegador.Nome("btnBaixar"), "Baixar" } }));

            // The errored request's detail shows its DESCERRO text and no download button.
            navegador.Abrir("/Integrador/WebForms/PopUp/PopUpDetalheSolicitacaoDet8.aspx?Id=" + erro);
            Assert.Contains("Veículo sem viagem no período", navegador.Texto);
            Assert.DoesNotContain("btnBaixar", navegador.Html);
        }

        private static string WebUtilityDecode(string texto)
        {
            return System.Net.WebUtility.HtmlDecode(texto);
        }

        /// <summary>
        /// Faz o papel do processamento (que não é deste projeto) com as chamadas das classes: conta
        /// os passageiros da viagem no PRODATA, grava o detalhe, marca a solicitação pronta e escreve
        /// o CSV onde a tela o lê; a outra fica com erro.
        /// </summary>
        private static string Processar(decimal pronta, decimal erro)
        {
            ITGSOLICITACAODET8 det8 = new ITGSOLICITACAODET8();
            DateTime partida = new DateTime(2026, 1, 15, 8, 0, 0), chegada = partida.AddMinutes(30);
            // This is the same lookup as in the class test: vehicle 1234 in the 08:00 to 08:30
            // window, whose first row supplies company, line and passenger count.
            var viagem = det8.GetQuantidadePassageirosViagemProdata(1234, partida, chegada, ConnectionStringOracle)[0];
            var linhas = new DsITGSOLICITACAODET8().ITGSOLICITACAODET8;
            linhas.AddITGSOLICITACAODET8Row(pronta, 1, viagem.CODIGO_EMPRESA, viagem.NOME_EMPRESA, viagem.VEICULO_LINHA, 1234,
                                            partida.Date, partida, chegada, viagem.QTDE_PASSAGEIROS, 1);

            ITGSOLICITACAO solicitacao = new ITGSOLICITACAO();
            // Each request is loaded by id as a typed row; its SITUACAO and DESCERRO are set
            // before saving.
            var drPronta = solicitacao.GetItgSolicitacaoFindByIdSolicitacao(pronta.ToString(), null, ConnectionStringOracle);
            var drErro = solicitacao.GetItgSolicitacaoFindByIdSolicitacao(erro.ToString(), null, ConnectionStringOracle);
            // 3 is shown as PRONTA and 4 as ERRO on the query page, as the other tests assert.
            drPronta.SITUACAO = 3;
            drErro.SITUACAO = 4;
            drErro.DESCERRO = "Veículo sem viagem no período";
            // The detail rows and both status updates share one transaction, committed only after
            // all three Gravar calls return.
            using (OracleConnection cnx = new OracleConnection(ConnectionStringOracle))
            {
                cnx.Open();
                var tran = cnx.BeginTransaction();
                det8.Gravar(linhas, cnx, tran);
                solicitacao.Gravar(drPronta, AcoesPagina.Alterar, cnx, tran);
                solicitacao.Gravar(drErro, AcoesPagina.Alterar, cnx, tran);
                tran.Commit();
            }

            // The base directory ends with a separator, so TrimEnd is needed for GetDirectoryName
            // to climb one level on each pass; the loop climbs until a folder containing
            // 002_Integrador is found.
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(raiz, "002_Integrador")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            // The file goes in a folder named after the request id, inside the Integrador library.
            string pasta = Path.Combine(raiz, "002_Integrador", "src", "Library", "Arquivos", "Solicitacao", pronta.ToString());
            Directory.CreateDirectory(pasta);
            string csv = "LINHA;EMPRESA;VEICULO;PASSAGEIROS\n1;" + viagem.NOME_EMPRESA + ";1234;" + viagem.QTDE_PASSAGEIROS + "\n";
            // The file name is the request id with the -008 suffix, for example 57-008.csv for
            // request 57.
            File.WriteAllText(Path.Combine(pasta, pronta + "-008.csv"), csv);
            return csv;
        }
    }
}
