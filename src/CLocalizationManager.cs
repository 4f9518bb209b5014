/*
 * Resolves a path of ids to a localized string from the package database. It tries the player's
 * language first and falls back to the default language when that yields nothing.
 */
using UnityEngine;

public class CLocalizationManager : MonoBehaviour {
    const string DEF_LANGUAGE = "zh-tw";

    static CB_Database_Localization _lzdb;
    /// <summary>
    /// Fetches and loads the database on first use. If Get returns null nothing is cached, so the
    /// next access tries again.
    /// </summary>
    static CB_Database_Localization lzdb
    {
        get
        {
            if(_lzdb == null)
            {
                _lzdb = CB_Database_Localization.Get ();
                if (_lzdb != null) {
                    _lzdb.Load ();
                }
            }
            return _lzdb;
        }
    }

	public static string GetString(params string[] ids){
        return GetStringWithLanguage(CPlayerSetting.Language, ids);
    }

    public static string GetStringWithLanguage(string language, params string[] ids)
    {
        // For languages other than the default, an empty result falls back to the default
        // language, including text that is stored as empty.
        if (language == DEF_LANGUAGE)
        {
            return GetStringInner(DEF_LANGUAGE, ids);
        }
        else
        {
            string output = GetStringInner(language, ids);
            if (string.IsNullOrEmpty(output))
            {
                return GetStringInner(DEF_LANGUAGE, ids);
            }
            else
            {
                return output;
            }
        }
    }


    /// <summary>
    /// Returns the first VALUE match across packages of this language, scanning records in order. An
    /// empty ids array throws in findSubById.
    /// </summary>
    static string GetStringInner(string language, string[] ids )
    {
        if (lzdb == null)
        {
            return string.Empty;
        }

        for (int i = 0; i < lzdb.LocalizationPackages.Count; i++)
        {
            CLocalizationPackage package = lzdb.LocalizationPackages[i];
            // Packages are checked in the order Load added them, and within a package only
            // top-level records are matched against ids[0].
            if(package.Language == language)
            {
                for(int j = 0 ; j < package.Records.Count; j++)
                {
                    CLocalizationPackageRecord record = findSubById(package.Records[j], ids);
                    if(record != null)
                    {
                        if(record.RecordType == ELocalizationRecordType.VALUE)
                        {
                            return record.Value;
                        }
                        else if(record.RecordType == ELocalizationRecordType.REF)
                        {
                            // A REF stores another path as dot-separated keys. It is resolved
                            // again in the same language, and its result is returned even when
                            // empty, which ends the search.
                            var refIds = record.Value.Split('.');
                            return GetStringInner(language, refIds);
                        }
                    }
                }
            }
        }

        return string.Empty;
    }

    static CLocalizationPackageRecord findSubById(CLocalizationPackageRecord record, string[] ids)
    {
        // A matching VALUE or REF is returned at once even if ids has keys left; for example, ids
        // {"A","B"} with a VALUE keyed "A" yields the text of A.
        if(record.Key == ids[0])
        {
            if(record.RecordType == ELocalizationRecordType.VALUE || record.RecordType == ELocalizationRecordType.REF)
            {
                return record;
            }
            else if(record.RecordType == ELocalizationRecordType.DIRECTORY)
            {
                // A DIRECTORY descends with the first id removed: for {"Menu","Start"} each child
                // is tried against {"Start"}. A directory reached with no ids left returns null.
                if(ids.Length > 1)
                {
                    string[] NextIds = new string[ids.Length - 1];
                    System.Array.Copy(ids, 1, NextIds, 0, ids.Length - 1);
                    for(int i = 0 ; i < record.Subvalues.Count; i ++)
                    {
                        CLocalizationPackageRecord Subrecord = findSubById(record.Subvalues[i], NextIds);
                        if(Subrecord != null)
                        {
                            return Subrecord;
                        }
                    }
                }
            }
            return null;
        }
        else
        {
            return null;
        }
    }
}
