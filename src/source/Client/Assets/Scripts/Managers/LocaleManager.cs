/*
 * Looks up localized strings in LocalizationLibrary's dictionary, falling back to "Undefined" when
 * the library, its dictionary or the key is missing. The counted overload first puts the number in
 * place of a regex pattern. It then takes the "|"-separated noun forms between the first "}" and
 * the first "]", picks one by the count's last digit, and strips the markup characters.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Utilities;
using System.Linq;

public class LocaleManager
{
    private const string UNDEFINED = "Undefined";

    private static LocaleManager _instance;
    /// <summary>
    /// The instance is created on first access and reused afterwards.
    /// </summary>
    public static LocaleManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocaleManager();
            }
            return _instance;
        }
    }

    protected JToken data;
    
    public void Initialize(JToken data)
    {
        this.data = data;
    }

    public string GetItem(string itemId)
    {
        var result = UNDEFINED;
        if (LocalizationLibrary.instance != null && LocalizationLibrary.instance.dict != null)
        {
            result = LocalizationLibrary.instance.dict.GetValue(itemId);
        }
        // A null from the dictionary is turned into UNDEFINED as well, so callers never receive
        // null.
        if (result == null)
        {
            result = UNDEFINED;
        }
        return result;
    }

    public string GetItem(string itemId, string pattern, int replacementCount)
    {
        var item = GetItem(itemId);
        // The pattern is a regular expression, so any regex metacharacters in it must be escaped
        // by the caller.
        item = Regex.Replace(item, pattern, replacementCount.ToString());
        int indexOfStart = 0;
        if (item.Contains("}"))
        {
            try
            {
                indexOfStart = item.IndexOf("}");
            }
            catch (System.Exception exception)
            {
                Debug.LogError("Item exception " + exception);
            }       
        
            // Items that contain "}" are expected to contain "]" after it; otherwise the length
            // passed to Substring is negative and it throws.
            var indexOfEnd = item.IndexOf("]");

            // The slice starts at the "}" itself and ends just before "]", so the first form
            // carries the leading "}" and any "[" with it.
            var fullPattern = item.Substring(indexOfStart, indexOfEnd - indexOfStart);
            var typedNouns = fullPattern.Split('|');
            // Every bracketed group in the item is replaced by the same chosen noun.
            item = Regex.Replace(item, @"\[([^]]*)\]", GetNouns(replacementCount, typedNouns));
            item = item.Replace("{", string.Empty);
            item = item.Replace(":", string.Empty);
            item = item.Replace("}", string.Empty);
        }
        return item;
    }   

    /// <summary>
    /// Chooses a form by the last decimal digit: 1 gives the first form, 2–4 the second, 0 and 5–9
    /// the third, or empty text when there are fewer than three forms. For example, 22 gives 2 and
    /// the second form, while 11 gives 1 and the first. A negative count leaves a negative
    /// remainder that matches no case, so the result is empty.
    /// </summary>
    private string GetNouns(int count, string[] nouns)
    {
        var cnt = nouns.Length;
        var number = count % 10;
        var result = string.Empty;
        switch (number)
        {
            case 1:
                result = nouns[0];
                break;
            case 2:
            case 3:
            case 4:
                result = nouns[1];
                break;
            case 0:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                if (cnt > 2)
                {
                    result = nouns[2];
                }
                else
                {
                    result = string.Empty;
                }
                break;
        }
        return result;
    }

	public static string FirstCharToUpper(string str)
    {
		if (string.IsNullOrEmpty(str))
        {
			Debug.LogWarning("String is null or empty");
			return string.Empty;
		}
		// Only the first character is upper-cased, using the current culture; the rest of the
		// string is kept as is.
		return str.First().ToString().ToUpper() + str.Substring(1);
	}

	
}
