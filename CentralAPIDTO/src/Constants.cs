/*
 * Defines the shared enums for products, login and API outcomes, client platforms and languages,
 * plus a static table that maps product numbers to product name strings. The ProductsInfo helpers
 * all read the one NameLookUp dictionary: one copies it with string keys, one checks a name
 * against its values, and the rest convert between name, number and ProductIDs. Lookups that find
 * nothing fall back to 0, ProductIDs.Unknown or the text "Unknown" instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Central_API.DTO
{
    public enum ProductIDs
    {
        Unknown,
        Pinktrading,
        Rovazone
    }

    public class ProductsInfo
    {
        public const long PublicUserID_Pinktrading = -7465;
        public const long PublicUserID_Rovazone = -7682;

        /// <summary>
        /// Keys match the implicit ProductIDs values (Pinktrading 1, Rovazone 2), so IDFromName and
        /// NameFromID(ProductIDs) can cast between int and enum; a new entry needs a matching enum
        /// member for that cast to name it.
        /// </summary>
        public static Dictionary<int, string> NameLookUp = new Dictionary<int, string>
        {
            { 2, "rova.rova" },
            { 1, "rova.pink" },
        };

        /// <summary>
        /// Builds a fresh dictionary on each call with the int keys turned into text, e.g. key 1
        /// becomes "1" mapped to "rova.pink".
        /// </summary>
        public static Dictionary<string,string> GetAllNames()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();

            foreach (var id in ProductsInfo.NameLookUp.Keys)
            {
                list[id.ToString()] = ProductsInfo.NameLookUp[id];
            }

            return list;
        }

        public static bool IsValidProductName(string name)
        {
            // Compares values with ordinary case-sensitive string equality, so "Rova.Pink" is not
            // a valid name.
            return ProductsInfo.NameLookUp.Any(p => p.Value == name);
        }

        public static int intIDFromName(String name)
        {
            try
            {
                // When no value matches, FirstOrDefault returns the default pair whose Key is 0,
                // so an unknown or null name yields 0.
                var pair = ProductsInfo.NameLookUp.FirstOrDefault(p => p.Value == name);
                
                return pair.Key;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return 0;
            }
        }

        public static ProductIDs IDFromName(String name)
        {
            try
            {
                var pair = ProductsInfo.NameLookUp.FirstOrDefault(p => p.Value == name);

                // An unmatched name gives Key 0, which casts to ProductIDs.Unknown.
                return (ProductIDs)pair.Key;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return ProductIDs.Unknown;
            }
        }

        public static string NameFromID(int intID)
        {
            try
            {
                if (ProductsInfo.NameLookUp.ContainsKey(intID))
                {
                    return ProductsInfo.NameLookUp[intID];
                }
                else
                {
                    return "Unknown";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return "Unknown";
            }
        }

        public static string NameFromID(ProductIDs id)
        {
            try
            {
                var intID = (int)id;

                if (ProductsInfo.NameLookUp.ContainsKey(intID))
                {
                    return ProductsInfo.NameLookUp[intID];
                }
                else
                {
                    return "Unknown";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return "Unknown";
            }
        }
    }

    [Flags]
    public enum ProductAccessStates
    {
        Unknown = 0,
        Registered = 1,
        Activated = 2,
    }

    public enum LoginResult
    {
        Unknown,
        Succeed,
        UsernameError,
        PasswordError,

        AllocationError,
        InvalidCredentialType,
        InvalidCredential,
        RequestFailed,

        CreateUserFailed,
        EmailAlreadyExist,
        AddSubscription_Fail,
    }

    public enum APIResults
    {
        Unknown,

        Succeed,
        RequestFailed,
        Failed
    }

    public enum ClientPlatforms
    {
        Unknown,
        PC_Win,    // 1
        Mob_Adr,   // 2
        Mob_IOS,   // 3
        Web      // 4
    }

    public enum Languages
    {
        EN_Eng,
        VN_Vie,
        CN_Man,
        RU_Rus
    }
}
