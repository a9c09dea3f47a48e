/*
 * Each property reads the session on every access. Convert turns a missing entry into 0 for the
 * ids and an empty string for the names, and a non-numeric id throws FormatException.
 */
using System;
using System.Web.UI;
using ControleAcesso.Classes;

namespace Utils.Classes
{
    /// <summary>Página base: o usuário e a empresa logados, lidos da sessão.</summary>
    public class Base : Page
    {
        public int IdUsuarioLogado
        {
            get { return Convert.ToInt32(SessionsRep.GetSession(this, Sessoes.IdUsuario_Logado)); }
        }

        public string NomeUsuarioLogado
        {
            get { return Convert.ToString(SessionsRep.GetSession(this, Sessoes.NomeUsuario_Logado)); }
        }

        public int IdEmpresaLogada
        {
            get { return Convert.ToInt32(SessionsRep.GetSession(this, Sessoes.IdEmpresa_Logado)); }
        }

        public string NomeEmpresaLogada
        {
            get { return Convert.ToString(SessionsRep.GetSession(this, Sessoes.NomeEmpresa_Logado)); }
        }
    }
}
