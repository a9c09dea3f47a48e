/*
 * Keeps typed values in the ASP.NET session under keys that are the names of Sessoes members, and
 * reads them back. AddSession first clears some enum-named keys, then checks that the value has
 * the type required for the chosen key, and only then stores it. GetSession reads by the same key
 * and returns the raw object, so callers cast it themselves.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Data;
using ControleAcesso.Classes.Menu;

namespace ControleAcesso.Classes
{
    public static class SessionsRep
    {
        public static void AddSession(Page pagina, Sessoes sessao, object valor) 
        {
            // Every key named after a Sessoes member is removed, except the one being set and the
            // twelve names listed. A value stored under any other member therefore lasts only
            // until the next AddSession call for a different member. This loop runs before the
            // type check, so a call that later throws has still cleared those keys.
            foreach (string s in Enum.GetNames(typeof(Sessoes)))
                if (s != sessao.ToString() &&
                    s != "IdUsuario_Logado" &&
                    s != "NomeUsuario_Logado" &&
                    s != "LoginUsuario_Logado" &&
                    s != "IdEmpresa_Logado" &&
                    s != "NomeEmpresa_Logado" &&
                    s != "DataHora_Logon" &&
                    s != "Dados_Pesquisa" &&
                    s != "Filtros_Pesquisa" &&
                    s != "Menu" &&
                    s != "NumDias_Expiracao" &&
                    s != "AlteraSenha_Login" &&
                    s != "Sigla_Modulo")
                    pagina.Session.Remove(s);

            // Each case breaks only when valor has the exact type that key requires, and throws
            // otherwise, so a value of the wrong type is never stored. A null valor fails every
            // "is" test and so always throws.
            switch(sessao) 
            {
                case Sessoes.IdUsuario_Logado:
                    if(valor is int)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente int32.");

                case Sessoes.NomeUsuario_Logado:
                    if(valor is string)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente String.");

                case Sessoes.LoginUsuario_Logado:
                    if(valor is string)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente String.");

                case Sessoes.IdEmpresa_Logado:
                    if(valor is int)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente int32.");

                case Sessoes.NomeEmpresa_Logado:
                    if(valor is string)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente String.");

                case Sessoes.DataHora_Logon:
                    if(valor is DateTime)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente DateTime.");

                case Sessoes.Dados_Pesquisa:
                    if(valor is DataTable)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente DataTable.");

                case Sessoes.Filtros_Pesquisa:
                    if(valor is string[])
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente String[].");

                case Sessoes.Menu:
                    // Menu accepts only the typed CarregaMenuDataTable from DsMENU. A plain
                    // DataTable is rejected here even though Dados_Pesquisa accepts one.
                    if (valor is DsMENU.CarregaMenuDataTable)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente dsMenu.CarregaMenuDataTable.");

                case Sessoes.NumDias_Expiracao:
                    if (valor is int)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente int32.");

                case Sessoes.AlteraSenha_Login:
                    if (valor is string)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente String.");

                case Sessoes.Sigla_Modulo:
                    if (valor is string)
                        break;
                    throw new Exception("Quando a sessão utilizada for " + sessao.ToString() + ", o tipo do objeto a ser passado deve ser obrigatóriamente String.");

                // A member with no case of its own ends here and cannot be stored, though the
                // removal loop above has already run for it.
                default:
                    throw new Exception("Sessão " + sessao.ToString() + " não implementada.");
            }

            // The session indexer gives null for a missing key, so Add creates the entry and the
            // indexer replaces an existing one. In both paths the key is the member name, the same
            // string GetSession reads.
            if (pagina.Session[sessao.ToString()] == null)            
                pagina.Session.Add(sessao.ToString(), valor);
            else
                pagina.Session[sessao.ToString()] = valor;
        }

        /// <summary>
        /// Returns null when the key was never set or was cleared by the removal loop in
        /// AddSession.
        /// </summary>
        public static object GetSession(Page pagina, Sessoes sessao) 
        {
            return pagina.Session[sessao.ToString()];
        }
    }
}
