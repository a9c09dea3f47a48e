using System;
using System.Data;
using ControleAcesso.Classes;

namespace Utils.Classes
{
    /// <summary>
    /// Parte comum de cadastro e consulta: módulo, pesquisa salva na sessão e as permissões da
    /// página, que Seguranca.ControlaAcesso define a partir do menu do usuário.
    /// </summary>
    public class PaginaModuloBase : Base
    {
        public const string PaginaSessaoExpirada = "~/WebForms/PopUp/SessaoExpirada.aspx";

        /// <summary>
        /// Sem usuário na sessão, a página não abre: vai para o aviso de sessão expirada, e a
        /// resposta termina ali (nenhum código da página ou da master roda depois).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (SessionsRep.GetSession(this, Sessoes.IdUsuario_Logado) == null)
                Response.Redirect(PaginaSessaoExpirada);
            base.OnLoad(e);
        }

        public string SiglaModulo
        {
            get { return (ViewState["SiglaModulo"] ?? SessionsRep.GetSession(this, Sessoes.Sigla_Modulo)) as string; }
            set { ViewState["SiglaModulo"] = value; }
        }

        public DataTable DadosPesquisa
        {
            get { return SessionsRep.GetSession(this, Sessoes.Dados_Pesquisa) as DataTable; }
            set { GuardarNaSessao(Sessoes.Dados_Pesquisa, value); }
        }

        public string[] FiltrosPesquisa
        {
            get { return SessionsRep.GetSession(this, Sessoes.Filtros_Pesquisa) as string[]; }
            set { GuardarNaSessao(Sessoes.Filtros_Pesquisa, value); }
        }

        private void GuardarNaSessao(Sessoes sessao, object valor)
        {
            if (valor == null)
                Session.Remove(sessao.ToString());
            else
                SessionsRep.AddSession(this, sessao, valor);
        }

        public bool PermiteVisualizar { get { return Permissao("PermiteVisualizar"); } set { ViewState["PermiteVisualizar"] = value; } }
        public bool PermiteIncluir { get { return Permissao("PermiteIncluir"); } set { ViewState["PermiteIncluir"] = value; } }
        public bool PermiteAlterar { get { return Permissao("PermiteAlterar"); } set { ViewState["PermiteAlterar"] = value; } }
        public bool PermiteExcluir { get { return Permissao("PermiteExcluir"); } set { ViewState["PermiteExcluir"] = value; } }

        private bool Permissao(string nome)
        {
            return ViewState[nome] is bool && (bool)ViewState[nome];
        }

        /// <summary>Botões (itens do tipo Botão) liberados ao usuário nesta página.</summary>
        public DataTable BotoesAcaoEspecifica
        {
            get { return ViewState["BotoesAcaoEspecifica"] as DataTable; }
            set { ViewState["BotoesAcaoEspecifica"] = value; }
        }
    }
}
