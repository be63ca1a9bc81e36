// The stand-in booking service: the operations the app posts to, one public method each.
using System.Reflection;

namespace BelnoVel.Server;

/// <summary>The operations on one Store: each public method is one, named as the app posts it.</summary>
internal partial class Operations
{
    private const string NoAccount = "Não existe nenhuma conta com este email.";
    private const string ShortPassword = "A palavra-passe deve ter pelo menos 6 caracteres.";
    private const string PasswordsDiffer = "As palavras-passe não coincidem.";
    private const string BadNif = "O número de contribuinte não é válido.";
    private const string BadPromo = "O código promocional não é válido.";
    private const string NoQuote = "O orçamento não existe.";

    private readonly Store Store;
    private readonly Dictionary<string, Func<JToken, JToken>> Table;

    public Operations(Store Store)
    {
        this.Store = Store;
        Table = typeof(Operations).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .ToDictionary(m => m.Name, m => m.CreateDelegate<Func<JToken, JToken>>(this), StringComparer.Ordinal);
    }

    internal bool Has(string Name) => Table.ContainsKey(Name);

    internal JToken Run(string Name, JToken Body)
    {
        lock (Store)
        {
            return Table[Name](Body);
        }
    }

    private UserRecord UserOf(JToken Body, string Field = "Email") => Store.FindUser(Plain(Body, Field));

    private UserRecord UserOfEmailBody(JToken Body) => Store.FindUser(Body is JObject ? Plain(Body, "Email") : PlainBody(Body));
}
