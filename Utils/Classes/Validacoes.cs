/*
 * Checks a CPF by keeping its digits, rejecting any length but 11 or a single repeated digit, and
 * recomputing both check digits; an e-mail needs one @, a dot somewhere after it and no spaces.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Utils.Classes
{
    /// <summary>Validação de CPF (com ou sem máscara) e de e-mail.</summary>
    public static class Validacoes
    {
        public static bool ValidarCPF(string cpf)
        {
            string digitos = Regex.Replace(cpf ?? string.Empty, @"[^0-9]", "");
            if (digitos.Length != 11 || digitos.Distinct().Count() == 1)
                return false;
            int[] numeros = digitos.Select(c => c - '0').ToArray();
            for (int posicao = 9; posicao <= 10; posicao++)
            {
                int soma = 0;
                for (int i = 0; i < posicao; i++)
                    soma += numeros[i] * (posicao + 1 - i);
                // A remainder of 10 maps to 0: a soma of 100 gives 1000 % 11 = 10, then % 10 = 0.
                int digito = soma * 10 % 11 % 10;
                if (digito != numeros[posicao])
                    return false;
            }
            return true;
        }

        public static bool ValidarEmail(string email)
        {
            return Regex.IsMatch(email ?? string.Empty, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
