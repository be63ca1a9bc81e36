// The stand-in booking service: the wire format: JSON fields, the app's Encription and money text.
using System.Text.RegularExpressions;
using BelnoVel.Classes;

namespace BelnoVel.Server;

/// <summary>The wire: request fields, encryption, answers, amounts and checks.</summary>
internal static class Wire
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private static readonly JsonSerializer Serializer = new();

    /// <summary>Parses a body, dates kept as text and decimals as decimal; empty is null.</summary>
    public static JToken Parse(string Body)
    {
        if (string.IsNullOrWhiteSpace(Body))
        {
            return JValue.CreateNull();
        }
        using JsonTextReader reader = new(new StringReader(Body)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };
        return JToken.ReadFrom(reader);
    }

    public static string Encrypt(string Text) => Encription.Instance.StringEncrypt(Text);

    /// <summary>Decrypts the app's ciphertext; plain text passes unchanged.</summary>
    public static string Decrypt(string Text) => Encription.Instance.StringDecrypt(Text);

    public static JToken Field(JToken Body, string Name)
    {
        JToken value = (Body as JObject)?.GetValue(Name, StringComparison.OrdinalIgnoreCase);
        return value?.Type == JTokenType.Null ? null : value;
    }

    public static string Text(JToken Body, string Name) => AsText(Field(Body, Name));

    private static string AsText(JToken Token) => Token is JValue value ? Convert.ToString(value.Value, Inv) : Token?.ToString(Formatting.None);

    public static string Text(long Value) => Value.ToString(Inv);

    /// <summary>Decrypted if sent encrypted, untrimmed (as passwords).</summary>
    public static string Decrypted(JToken Body, string Name) => Decrypt(Text(Body, Name));

    public static string Plain(JToken Body, string Name) => Decrypted(Body, Name)?.Trim();

    public static string PlainBody(JToken Body) => Body is JValue value && value.Type != JTokenType.Null ? Decrypt(AsText(value)).Trim() : null;

    public static decimal Number(JToken Body, string Name) => decimal.TryParse(Plain(Body, Name), NumberStyles.Number, Inv, out decimal value) ? value : 0;

    public static long Integer(JToken Body, string Name) => (long)Math.Truncate(Number(Body, Name));

    public static bool Flag(JToken Body, string Name) => string.Equals(Plain(Body, Name), "true", StringComparison.OrdinalIgnoreCase);

    public static JToken Json(object Value) => JToken.FromObject(Value, Serializer);

    /// <summary>An answer with its text fields encrypted.</summary>
    public static JObject Encrypted(object Value)
    {
        JObject answer = (JObject)Json(Value);
        foreach (JProperty field in answer.Properties().Where(p => p.Value.Type == JTokenType.String).ToList())
        {
            field.Value = Encrypt((string)field.Value);
        }
        return answer;
    }

    public static decimal Round(decimal Value) => Math.Round(Value, 2, MidpointRounding.AwayFromZero);

    /// <summary>With a decimal comma: Comma(2.5m, "0.00") is "2,50".</summary>
    public static string Comma(decimal Value, string Format) => Value.ToString(Format, Inv).Replace('.', ',');

    public static string Money(decimal Value) => Comma(Round(Value), "0.00");

    /// <summary>"NNNN-NNN" (dash optional on input), or null.</summary>
    public static string Zip(string Text)
    {
        Match match = Regex.Match(Text?.Trim() ?? "", @"^(\d{4})\s*-?\s*(\d{3})$");
        return match.Success ? match.Groups[1].Value + "-" + match.Groups[2].Value : null;
    }

    public static string Digits(string Text) => Text == null ? "" : Regex.Replace(Text, @"\D", "");

    /// <summary>UtilsMobile.ValidateNIF's check.</summary>
    public static bool ValidNif(string Nif)
    {
        if (Nif == null || !Regex.IsMatch(Nif, @"^\d{9}$") || ("1235689".IndexOf(Nif[0]) < 0 && !Regex.IsMatch(Nif, "^(45|70|71|72|74|75|77|79)")))
        {
            return false;
        }
        int sum = 0;
        for (int i = 0; i < 8; i++)
        {
            sum += (Nif[i] - '0') * (9 - i);
        }
        int check = 11 - sum % 11;
        return (check >= 10 ? 0 : check) == Nif[8] - '0';
    }

    /// <summary>The Luhn check, 13 to 19 digits.</summary>
    public static bool ValidCardNumber(string Digits)
    {
        int sum = 0;
        for (int i = 0; i < Digits.Length; i++)
        {
            int d = (Digits[Digits.Length - 1 - i] - '0') * (i % 2 + 1);
            sum += d > 9 ? d - 9 : d;
        }
        return Digits.Length >= 13 && Digits.Length <= 19 && sum % 10 == 0;
    }
}
