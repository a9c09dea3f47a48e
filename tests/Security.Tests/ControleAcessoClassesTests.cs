/*
 * Runs the ControleAcesso business classes directly, without the web layer, against the seeded
 * database and checks what they read and write. The login, per-user menu and search tests only
 * read seed rows, so their expectations depend on that data. The profile and error-log tests write
 * rows named with a random GUID fragment. They find those rows again by that name and check them
 * with the classes themselves or with a raw query through Banco.Escalar.
 */
extern alias seguranca;
using System;
using System.Linq;
using ControleAcesso.Classes.Departamento;
using ControleAcesso.Classes.Empresa;
using ControleAcesso.Classes.ItemAcesso;
using ControleAcesso.Classes.LogErro;
using ControleAcesso.Classes.Menu;
using ControleAcesso.Classes.Modulo;
using ControleAcesso.Classes.Perfil;
using ControleAcesso.Classes.Usuario;
using Utils.Classes;
using Xunit;

namespace Security.Tests
{
    /// <summary>Classes do ControleAcesso contra o banco semeado (db/05_seed.sql).</summary>
    public class ControleAcessoClassesTests
    {
        [Fact]
        public void AutenticarUsuario_ConfereSenhaEDevolveSituacao()
        {
            USUARIO usuario = new USUARIO();

            DsUSUARIO.USUARIODataTable certo = usuario.AutenticarUsuario("admin", "admin");
            Assert.Single(certo.Rows);
            Assert.Equal(1m, certo[0].IDUSUARIO);
            Assert.Equal("COLABORADOR", certo[0].TIPOACESSODESC);

            // A wrong password yields an empty table rather than an exception, so a caller has to
            // look at the row count.
            Assert.Empty(usuario.AutenticarUsuario("admin", "errada").Rows);

            DsUSUARIO.USUARIODataTable inativo = usuario.AutenticarUsuario("inativo", "inativo");
            // An inactive user still authenticates and comes back as a row with SITUACAO 0, so
            // turning inactive accounts away is left to whoever reads the row.
            Assert.Equal(0m, inativo[0].SITUACAO);
        }

        [Fact]
        public void MenuDoUsuario_SoDaEmpresaDoPerfil_EMontaArvoreComItensFixos()
        {
            USUARIO usuario = new USUARIO();
            // The arguments are the user id, the company id as a string and the module sigla;
            // every returned row belongs to module CA, and ADM_USU comes with PERMITEALT 1.
            DsMENU.CarregaMenuDataTable itens = usuario.GetItemAcessoByUsuario(1, "1", "CA");
            Assert.Contains(itens.Rows.Cast<DsMENU.CarregaMenuRow>(), i => i["NOMEOBJ"] as string == "ADM_USU" && i.PERMITEALT == 1);
            Assert.All(itens.Rows.Cast<DsMENU.CarregaMenuRow>(), i => Assert.Equal("CA", i.SIGLAMODULO));
            // O perfil só vale para as empresas a que está ligado.
            Assert.Empty(usuario.GetItemAcessoByUsuario(1, "999", "CA").Rows);

            System.Web.UI.WebControls.Menu menu = new System.Web.UI.WebControls.Menu();
            // CarregarMenu fills the Menu control from the rows: they produce the Cadastros entry,
            // and the fixed entries for password change, home page and logout follow it in the
            // order asserted below.
            new MENU(menu, false, "Login.aspx", "Default.aspx", "ManutencaoSenha.aspx").CarregarMenu(itens);

            Assert.Equal(new[] { "Cadastros", "Manutenção de Senha", "Página Inicial", "Sair" },
                         menu.Items.Cast<System.Web.UI.WebControls.MenuItem>().Select(i => i.Text).ToArray());
            var paginas = menu.Items[0].ChildItems.Cast<System.Web.UI.WebControls.MenuItem>().ToList();
            // Each child carries the page URL in Value and its description in Text.
            Assert.Contains(paginas, p => p.Text == "Empresa" && p.Value == "WebForms/Empresa/ConsEmpresa.aspx");
            // Páginas com EXIBEMENU 0 (cadastros, botões) não aparecem.
            Assert.DoesNotContain(paginas, p => p.Text == "Cadastro de Empresa");
        }

        [Fact]
        public void Pesquisas_AplicamCadaFiltro()
        {
            // Name and CNPJ are matched from their start, and the third argument filters by
            // situation: the same name with 0 finds nothing.
            Assert.Equal("EMPRESA PADRAO", new EMPRESA().GetEmpresa("EMPRESA PAD", "00.000.000", 1, null)[0].APELIDO);
            Assert.Empty(new EMPRESA().GetEmpresa("EMPRESA", null, 0, null).Rows);

            DsDEPARTAMENTO.DEPARTAMENTODataTable departamentos = new DEPARTAMENTO().GetDepartamento(null, 1, "ADM", 1);
            Assert.Equal("EMPRESA PADRAO", departamentos[0].EMPRESA);
            Assert.Empty(new DEPARTAMENTO().GetDepartamento(null, 999, null, null).Rows);

            DsMODULO.MODULODataTable modulos = new MODULO().GetModulo(null, "C", null, 1);
            // Only one module matches "C", and its situation code comes back already turned into
            // the text Ativo.
            Assert.Equal("CA", Assert.Single(modulos.Rows.Cast<DsMODULO.MODULORow>()).SIGLA);
            Assert.Equal("Ativo", modulos[0].SITUACAODESC);

            // Descrição é procurada em qualquer posição; o tipo vem de GETTIPOOBJITEMACESSO.
            DsITEMACESSO.ITEMACESSODataTable botoes = new ITEMACESSO().GetItemAcesso(null, "Alterar Senha", "1", null, null, "1", "2", null, null);
            Assert.Equal("btnAltSenha", botoes[0].NOMEOBJ);
            Assert.Equal("Botão", botoes[0].TIPOOBJDESC);

            // NISTRADOR is the middle of the profile description, so this filter matches in any
            // position, not only at the start.
            DsPERFIL.PERFILDataTable perfis = new PERFIL().GetPerfil("1", null, "NISTRADOR", "1", "1");
            Assert.Equal("CONTROLE DE ACESSO", Assert.Single(perfis.Rows.Cast<DsPERFIL.PERFILRow>()).DESCRICAOMODULO);

            DsUSUARIO.USUARIODataTable usuarios = new USUARIO().GetUsuario(null, "adm", null, "1", "1", "1", "1");
            Assert.Equal("admin", Assert.Single(usuarios.Rows.Cast<DsUSUARIO.USUARIORow>()).LOGIN);
            // Changing only the sixth argument from "1" to "2" leaves no user, so that argument
            // also narrows the result.
            Assert.Empty(new USUARIO().GetUsuario(null, "adm", null, null, null, "2", null).Rows);
        }

        [Fact]
        public void SalvarPerfil_GravaEmpresasPeloEstadoDasLinhas()
        {
            PERFIL perfil = new PERFIL();
            // Asking for profile "-1" returns an empty table that still has the typed schema,
            // which is then used to build the new row.
            DsPERFIL.PERFILDataTable perfis = perfil.GetPerfil(null, "-1", null, null, null);
            DsPERFIL.PERFILRow novo = perfis.AddPERFILRow(0, "PERFIL TESTE " + Guid.NewGuid().ToString("N").Substring(0, 8), 1, 1, null, null);
            DsPERFIL.PERFILEMPRESADataTable empresas = perfil.GetEmpresasByPerfil("-1");
            // AddPERFILEMPRESARow leaves the row in Added state; only the company id 1 is checked
            // after saving.
            empresas.AddPERFILEMPRESARow(-1, -1, 1, "EMPRESA PADRAO", null);

            Assert.True(perfil.SalvarPerfil(novo, "1", "1", "CA", "teste", "/teste", null, empresas, AcoesPagina.Incluir));
            // The GUID fragment makes the description unique, so reading it back gives the id of
            // the profile just inserted.
            string idPerfil = new PERFIL().GetPerfil(null, null, novo.DESCRICAO, null, null)[0].IDPERFIL.ToString();
            DsPERFIL.PERFILEMPRESADataTable gravadas = perfil.GetEmpresasByPerfil(idPerfil);
            Assert.Equal(1m, Assert.Single(gravadas.Rows.Cast<DsPERFIL.PERFILEMPRESARow>()).IDEMPRESA);

            // Na alteração só as mudanças são gravadas: a empresa removida sai do banco.
            DsPERFIL.PERFILDataTable alterar = perfil.GetPerfil(null, idPerfil, null, null, null);
            alterar[0].DESCRICAO = novo.DESCRICAO + " ALT";
            // Delete marks the loaded row as Deleted instead of dropping it from the table, so
            // SalvarPerfil under Alterar can remove that company link from the database.
            gravadas[0].Delete();
            Assert.True(perfil.SalvarPerfil(alterar[0], "1", "1", "CA", "teste", "/teste", null, gravadas, AcoesPagina.Alterar));
            Assert.Empty(perfil.GetEmpresasByPerfil(idPerfil).Rows);
            Assert.EndsWith(" ALT", perfil.GetPerfil(null, idPerfil, null, null, null)[0].DESCRICAO);
        }

        [Fact]
        public void LogErro_InsereNumaConexaoPropria()
        {
            string metodo = "Teste" + Guid.NewGuid().ToString("N").Substring(0, 8);
            new LOGERRO().Inserir(DateTime.Now, 1, 1, "CA", 1, "teste", "/teste", metodo, "falhou", "detalhe");
            // The random method name is the key that finds this exact log row.
            Assert.Equal("falhou", Banco.Escalar("SELECT LOGERRO FROM LOGERRO WHERE METODO = ?", metodo));
        }
    }
}
