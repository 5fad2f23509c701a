/*
 * Turns root ids and root strings from server statistics into display data. StatisticData holds
 * static switch tables that map an id to a word, a base name, or emotion and instinct entries
 * taken from caller-supplied dictionaries, plus linear searches that find the first item with a
 * given root string. The serializable classes mirror the reply data, and DC_RootStatisticInfoItem
 * builds its display name from extended attributes fetched from the main model's statistics
 * buffer. Each emotion and instinct type's ID is the root id whose lookup returns that type alone,
 * and that ID also selects its color. StringUtils splits text into words.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

//========================================================

public class StatisticData
{

    /// <summary>
    /// All StatisticData members shown are static, so an instance carries no state.
    /// </summary>
    public StatisticData ()
    {
    }

    /// <summary>
    /// Scans the roots in list order and returns the first item whose root equals the argument
    /// under ordinal string equality, so with duplicate roots the earliest wins. When nothing
    /// matches it returns null. A null roots list throws on enumeration.
    /// </summary>
    public static DC_RootStatisticInfoItem CheckLineGraphRootPresence(DC_RootStatisticLineArray  line_day, string root)
    {
        foreach(DC_RootStatisticInfoItem item in line_day.roots)
        {
            if (item.root == root)
                return item;
        }

        return null;
    }

		// ==========================================
		// ==========================================

    public static string GetWordsByRootId(int id)
    {
       // Only ids 2, 3, 4, 11, 17, 20 and 22 have a word, and these are the seven values
       // DC_EmotionInfo.ID yields. Any other id, e.g. 5, falls through to string.Empty.
       switch (id)
       {
            case 2:
	           return "спокойствие"; 
           
            case 3:
		        return "накопление";
            
            case 4:
                return "воспроизводство";

            case 11:
                return "переваривание";

            case 17:
                return "власть";

            case 20:
                return "семья";

            case 22:
                return "знания"; 
       }

        return string.Empty;
    }

    /// <summary>
    /// Ids 1 to 22 each have a fixed display name, and ids 21 and 22 return the same text.
    /// </summary>
    public static string GetBaseNameByID(int id)
    {
        switch (id)
        {
            case 1:
                return "искренность";
            case 2:
                return "уравновешенность";
            case 3:
                return "финансы";
            case 4:
                return "секс";
            case 5:
                return "общение / ораторство";
            case 6:
                return "интеллект";
            case 7:
                return "активность";
            case 8:
                return "внимательность";
            case 9:
                return "слушатель";
            case 10:
                return "энтузиазм / воля";
            case 11:
                return "постоянство?";
            case 12:
                return "еда";
            case 13:
                return "мотивация";
            case 14:
                return "чувствительность";
            case 15:
                return "фантазия";
            case 16:
                return "навыки";
            case 17:
                return "контроль";
            case 18:
                return "агрессия";
            case 19:
                return "легкость";
            case 20:
                return "социальная активность";
            case 21:
                return "целеустремленность";
            case 22:
                return "целеустремленность";
        }

        // Ids outside 1 to 22, such as 0 or 23, land here. The fallback text equals
        // DC_RootStatisticInfoItem.ERROR_EMPTY_DATA, so callers can compare against that constant.
        return "Данные отсутствуют";
    }
    
		// ==========================================

        /// <summary>
        /// Проверка присутсвует ли данный корень в пришедшем пакете
        /// </summary>
        public static DC_RootStatisticInfoItem GetUserRootInfo(string root, DC_RootStatisticInfoAnswer source)
        {
            // This is the same first-match search as CheckLineGraphRootPresence, run over a whole
            // reply's response list. A null result means the root is absent, and source and its
            // response must be non-null.
            foreach (DC_RootStatisticInfoItem item in source.response)
            {
                if (item.root == root)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Проверка присутсвует ли данный корень в массиве
        /// </summary>
        public static bool CheckUniqueRootInList(string root, List<DC_RootStatisticInfoItem> list)
        {
            // Only the root string is compared; root_id, freq and weight play no part. An empty
            // list yields false.
            foreach (DC_RootStatisticInfoItem item in list)
            {
                if (item.root == root)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Проверка присутсвует ли данный корень в массиве линий
        /// </summary>
        public static List<DC_RootLineStatisticShortInfo> GetUniqueListRootsInList(string root, List<List<DC_RootLineStatisticShortInfo>> list)
        {
            // An empty outer list returns null, the same value as "not found", so callers cannot
            // tell the two apart.
            if (list.Count == 0) return null;

            // Each inner list is identified by its first element only. Empty lists and lists whose
            // first entry has no short_info are skipped, and later elements are never inspected.
            // Example: with [A(root "x"), B(root "y")] and [C(root "y")], root "y" returns the
            // second list.
            foreach (List<DC_RootLineStatisticShortInfo> item in list)
            {
                if (item.Count > 0)
                    if (item[0].short_info != null)
                        if (item[0].short_info.root == root)
                            return item;
            }

            return null;
        }




        /// <summary>
        /// Builds a fresh list of one or two emotion entries for a root id. The entries are the
        /// same objects held in source, not copies, so setting perc on a returned entry changes the
        /// dictionary's value too.
        /// </summary>
        public static List<DC_EmotionInfo> GetEmotionByRootID(int id, Dictionary< DC_EmotionInfo.EmotionType, DC_EmotionInfo> source)
        {
            List<DC_EmotionInfo> emotions = new List<DC_EmotionInfo>();

            // source must contain every EmotionType the chosen case reads, because the dictionary
            // indexer throws KeyNotFoundException on a missing key. Ids without a case (1, 13, 21
            // and anything outside 2 to 22) return an empty list, never null.
            switch (id)
            {
                // The single-emotion ids 2, 3, 4, 11, 17, 20 and 22 each return the emotion whose
                // DC_EmotionInfo.ID equals that id; for example, 2 gives SADNESS, whose ID is 2.
                case 2: // мышление логика технарь 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SADNESS]);
                    break;
                case 3: // чувства гуманитарий
                    emotions.Add(source[DC_EmotionInfo.EmotionType.FEAR]);
                    break;
                case 4: // состояние энергетика 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.CONTEMPT]);
                    break;
                // For two-emotion ids the order of the Add calls sets the list order: id 5 yields
                // [SURPRISE, SADNESS].
                case 5: // внимание связи информация
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SURPRISE]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SADNESS]);
                    break;
                case 6: // аргументация
                    emotions.Add(source[DC_EmotionInfo.EmotionType.CONTEMPT]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SADNESS]);
                    break;
                case 7: // интерес
                    emotions.Add(source[DC_EmotionInfo.EmotionType.FEAR]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SADNESS]);
                    break;
                case 8: // наслаждения секса и личная жизнь
                    emotions.Add(source[DC_EmotionInfo.EmotionType.ANGER]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.FEAR]);
                    break;
                case 9: // выразительность 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.CONTEMPT]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.FEAR]);
                    break;
                case 10: // большие свершения ожидания
                    emotions.Add(source[DC_EmotionInfo.EmotionType.CONTEMPT]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.DISGUST]);
                    break;
                case 11: // аккумулятор преобразование энергии 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.JOY]);
                    break;
                case 12: // кооперация 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.CONTEMPT]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.ANGER]);
                    break;
                case 14: // помощь ощущения 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SURPRISE]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.ANGER]);
                    break;
                case 15: // механика развитие и деятельность
                    emotions.Add(source[DC_EmotionInfo.EmotionType.DISGUST]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.ANGER]);
                    break;
                case 16: // существо - изменяемость экскурсия 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.DISGUST]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SADNESS]);
                    break;
                case 17: // контроль инструменты власти
                    emotions.Add(source[DC_EmotionInfo.EmotionType.ANGER]);
                    break;
                case 18: // социум изоляция 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SURPRISE]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.DISGUST]);
                    break;
                case 19: // рассудок 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.FEAR]);
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SURPRISE]);
                    break;
                case 20: // семья бытие семьи 
                    emotions.Add(source[DC_EmotionInfo.EmotionType.DISGUST]);
                    break;
                case 22: // социум власть отношения сотрудничество
                    emotions.Add(source[DC_EmotionInfo.EmotionType.SURPRISE]);
                    break;
             }
                
             return emotions;
        } 
   
		// ==========================================

        public  static List<DC_InstinctInfo> GetInstinctByRootID(int id, Dictionary< DC_InstinctInfo.InstinctType, DC_InstinctInfo> source)
        {
            // Follows the same pattern as GetEmotionByRootID. The returned entries are the
            // dictionary's own objects, and a missing InstinctType key in source throws
            // KeyNotFoundException.
            List<DC_InstinctInfo> instincts = new List<DC_InstinctInfo>();

            // Every id from 2 to 22 has a case, so only ids outside that range, e.g. 1 or 23,
            // yield an empty list.
            switch (id)
            {
                // The single-instinct ids 2, 3, 4, 11, 13, 17, 20, 21 and 22 return the instinct
                // whose DC_InstinctInfo.ID equals the id; for example, 13 gives MATERNAL and 21
                // gives HUNTER.
                case 2: // мышление логика технарь 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.TARGET_LOOSE]);
                    break;
                case 3: // чувства гуманитарий
                    instincts.Add(source[DC_InstinctInfo.InstinctType.WATCH]);
                    break;
                case 4: // состояние энергетика 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.FORGET]);
                    break;
                // Two-instinct cases keep their Add order: id 5 yields [ATTENTION, TARGET_LOOSE].
                case 5: // внимание связи информация
                    instincts.Add(source[DC_InstinctInfo.InstinctType.ATTENTION]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.TARGET_LOOSE]);
                    break;
                case 6: // аргументация
                    instincts.Add(source[DC_InstinctInfo.InstinctType.TARGET_LOOSE]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.FORGET]);
                    break;
                case 7: // интерес
                    instincts.Add(source[DC_InstinctInfo.InstinctType.TARGET_LOOSE]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.WATCH]);
                    break;
                case 8: // наслаждения секса и личная жизнь
                    instincts.Add(source[DC_InstinctInfo.InstinctType.KEEP]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.WATCH]);
                    break;
                case 9: // выразительность 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.WATCH]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.FORGET]);
                    break;
                case 10: // большие свершения ожидания
                    instincts.Add(source[DC_InstinctInfo.InstinctType.VIGILANCE_LOOSE]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.FORGET]);
                    break;
                case 11: // аккумулятор преобразование энергии 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.PLEASURE]);
                    break;
                case 12: // кооперация 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.KEEP]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.FORGET]);
                    break;
                case 13: // учение - гравитон - рост интеллекта
                    instincts.Add(source[DC_InstinctInfo.InstinctType.MATERNAL]);
                    break;
                case 14: // помощь ощущения 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.ATTENTION]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.KEEP]);
                    break;
                case 15: // механика развитие и деятельность
                    instincts.Add(source[DC_InstinctInfo.InstinctType.VIGILANCE_LOOSE]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.KEEP]);
                    break;
                case 16: // существо - изменяемость экскурсия 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.TARGET_LOOSE]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.VIGILANCE_LOOSE]);
                    break;
                case 17: // контроль инструменты власти
                    instincts.Add(source[DC_InstinctInfo.InstinctType.KEEP]);
                    break;
                case 18: // социум изоляция 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.ATTENTION]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.VIGILANCE_LOOSE]);
                    break;
                case 19: // рассудок 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.WATCH]);
                    instincts.Add(source[DC_InstinctInfo.InstinctType.ATTENTION]);
                    break;
                case 20: // семья бытие семьи 
                    instincts.Add(source[DC_InstinctInfo.InstinctType.VIGILANCE_LOOSE]);
                    break;
                case 21: // интеллект тренинг информация
                    instincts.Add(source[DC_InstinctInfo.InstinctType.HUNTER]);
                    break;
                case 22: // власть коллектив данные
                    instincts.Add(source[DC_InstinctInfo.InstinctType.ATTENTION]);
                    break;
            }

            return instincts;
        }

		// ==========================================

        public static int GetIDByRoot (string root)
        {
	        // The id is the root's index in this letter table plus one, making it 1-based. A root
	        // found at index 0 returns 1, and a root absent from the table returns 0 because
	        // IndexOf gives -1. IndexOf(string) matches substrings, so a multi-letter root returns
	        // the position where it first occurs in the table.
	        string rus_letters_upper = "абгдеузхтйКлмнсНпцкршТ";
	        return rus_letters_upper.IndexOf(root) +1;
        }
        

		// ==========================================
		// ==========================================

}

//========================================================
//========================================================
//========================================================

/// <summary>
/// Контейнер для статистик по всем корням за по корневую линию
/// </summary>
[System.Serializable]
public class DC_RootStatisticLineArrayContainer
{
    /// <summary>
    /// Each entry pairs a date string with a roots list, and CheckLineGraphRootPresence scans one
    /// entry's roots for a given root.
    /// </summary>
    public List<DC_RootStatisticLineArray> response;
}

/// <summary>
/// Массив статистики по корню за некоторую дату
/// </summary>
[System.Serializable]
public class DC_RootStatisticLineArray
{
    /// <summary>
    /// Kept as the raw string from the data; nothing shown here parses it.
    /// </summary>
    public string date;
    public List<DC_RootStatisticInfoItem> roots;
}

/// <summary>
/// Статистика по корням в таблице "расшифровка корней"
/// </summary>
[System.Serializable]
public class DC_RootStatisticExtendsInfo
{
    /// <summary>
    /// Items are the same extended-record type that DC_RootStatisticInfoItem reads through
    /// extend_info and inner_info.
    /// </summary>
    public List <DC_RootStatisticExtendsInfoItem> response;
}


/// <summary>
/// GetRootNameByStat builds display names from this record: it reads element 0 of an attr list or
/// the text before the first '-' in info. The lists a caller asks for therefore need at least one
/// entry.
/// </summary>
[System.Serializable]
public class DC_RootStatisticExtendsInfoItem
{
    public string id;
    public string root;
    public string info;
    /// <summary>
    /// Of the branches that read attr in GetRootNameByStat, only STRENGTH_VECTOR and EMOTION check
    /// it for null first.
    /// </summary>
    public DC_RootStatisticAttr attr;
    public string info_compute;
}
    
/// <summary>
/// Unity fills these public lists by field name, so renaming a field changes which serialized key
/// fills it. Element 0 of mechanics, kinetics, dimention, direction, instinct and emotion serves
/// ACTION, ACTIVITY, STRENGTH_VECTOR, INSULARITY, INSTINCT and EMOTION respectively. Element 0 of
/// main_stat_info serves GetRootDescription.
/// </summary>
[System.Serializable]
public class DC_RootStatisticAttr
{
    public List <string> kinetics;
    public List <string> direction;
    public List <string> dimention ;
    public List <string> mechanics;
    public List <string> phycology;
    public List <string> sound;
    public List <string> emotion;
    public List <string> whole_part;
    public List <string> mechanics2;
    public List <string> body;
    public List <string> instinct;
    public List <string> main_stat;
    public List <string> main_stat_info;
}


/// <summary>
/// Расшатистка пришедшего с сервера ответа в виде корня+значения 
/// </summary>
[System.Serializable]
public class DC_RootStatisticInfoAnswer : DataClass
{ 
    /// <summary>
    /// GetUserRootInfo searches this list for the first item with a given root.
    /// </summary>
    public List<DC_RootStatisticInfoItem> response;
}

/// <summary>
/// ответ с сервера в виде статистики по корню
/// </summary>
[System.Serializable]
public class DC_RootStatisticInfoItem
{
    /// <summary>
    /// GetRootNameByStat returns this when attr or a needed attribute list is missing. It is also
    /// the same text as GetBaseNameByID's fallback.
    /// </summary>
    public const string ERROR_EMPTY_DATA = "Данные отсутствуют";
    
    /// <summary>
    /// root_id keys the inner_info lookup, while GetRootNameByStat looks extended info up by root.
    /// </summary>
    public string root_id;
    public string root;
    /// <summary>
    /// freq and weight stay 0 when the data does not set them.
    /// </summary>
    public int freq = 0;
    public float weight = 0f;

    /// <summary>
    /// Every call to GetRootNameByStat except WORDS assigns this field, storing null when the
    /// lookup finds nothing.
    /// </summary>
    public DC_RootStatisticExtendsInfoItem extend_info;

    /// <summary>
    /// Леммы, присутствовавшие у данного корня
    /// </summary>
    public List<DC_LemmaInfo> lemmas;
    
    /// <summary>
    /// Holds the last type passed to GetRootNameByStat.
    /// </summary>
    private ExtendsStatisticType inner_type;

    public DC_RootStatisticExtendsInfoItem inner_info
    {
        // This is computed on every read rather than cached, so each access repeats the buffer
        // lookup and the result can be null.
        get {return MainModel.instance.stat_model.GetBufferedExtendRootInfo(root_id);}
    }

    /// <summary>
    /// Получение описания корня из триплетов
    /// </summary>
    public string GetRootDescription()
    {
        // The inner_info property is read twice here, and each read repeats the lookup. When a
        // record is found, attr and main_stat_info must be non-null with at least one element, or
        // the indexing throws.
        if (inner_info == null)
        {
            // This text ends with '!', so it does not equal ERROR_EMPTY_DATA.
            return "Данные отсутствуют!";
        }
        else
        {
             return inner_info.attr.main_stat_info[0];
        }
    }

    /// <summary>
    /// Выдает имя корня в соответсвии со  статистикой
    /// </summary>
    public string GetRootNameByStat(ExtendsStatisticType type)
    {
        // Stored before any branch, so it records the requested type even when the method then
        // fails.
        inner_type = type;
        
        // WORDS needs no extended info. It returns the first lemma, or logs and returns
        // string.Empty when lemmas is null or empty.
        if (type == ExtendsStatisticType.WORDS)
        {
            if (lemmas != null && lemmas.Count > 0)
            {
                return lemmas[0].lemma;
            }
            else
            {
                RomanStaticInfo.ErrorLog(" lemma in  root [" + root + "] does not exist " );
                return string.Empty;
            }
        }

        // Every other type looks the record up by root and stores it in extend_info, replacing any
        // earlier value.
        extend_info = MainModel.instance.stat_model.GetBufferedExtendRootInfo(root);

        RomanStaticInfo.Log(" root id " + root_id);

        // The failure value depends on the path: string.Empty for WORDS, ERROR_EMPTY_DATA for a
        // missing attr or attribute list, and null when the record is missing or the type has no
        // case below. Callers must handle all three.
        if (extend_info != null)
        {
            switch (type)
            {
                // ACTION and ACTIVITY index element 0 of mechanics and kinetics without checks, so
                // attr and the list must be non-null and non-empty.
                case ExtendsStatisticType.ACTION:
                    RomanStaticInfo.Log("root "+ root + " Activity "  + extend_info );
                    return extend_info.attr.mechanics[0];

                case ExtendsStatisticType.ACTIVITY:
                    return extend_info.attr.kinetics[0];

                case ExtendsStatisticType.STRENGTH_VECTOR:
                     // attr is checked, then dimention, and the log names whichever is missing. A
                     // non-null but empty dimention list still throws on index 0.
                     if (extend_info != null)
                     {
                         if (extend_info.attr != null)
                         {
                             if (extend_info.attr.dimention != null)
                             {
                                 return  extend_info.attr.dimention[0];
                             }
                             else
                             {
                                 RomanStaticInfo.ErrorLog("StatisticModel. dimention is null " + root);
                                 return ERROR_EMPTY_DATA;
                             }
                         }
                         else
                         {
                             RomanStaticInfo.ErrorLog("StatisticModel. extend info attr is null " + root);
                             return ERROR_EMPTY_DATA;
                         }
                     }
                     else
                     {
                         RomanStaticInfo.ErrorLog("StatisticModel.Root Extends Info Error");
                         return ERROR_EMPTY_DATA;
                     }

                case ExtendsStatisticType.INSULARITY:
                    // INSULARITY and INSTINCT check only their list, so attr itself must be
                    // non-null here or the access throws.
                    if (extend_info.attr.direction != null)
                    {
                        return  extend_info.attr.direction[0];
                    }
                    else
                    {
                        RomanStaticInfo.ErrorLog("StatisticModel. direction is null " + root);
                        return ERROR_EMPTY_DATA;
                    }

                case ExtendsStatisticType.INSTINCT:
                    if (extend_info.attr.instinct != null)
                    {
                        return  extend_info.attr.instinct[0];
                    }
                    else
                    {
                        RomanStaticInfo.ErrorLog(" instinct in  root " + root + " does not exist " );
                        return ERROR_EMPTY_DATA;
                    }

                case ExtendsStatisticType.BEHAVIOR:
                    if (extend_info.info != null)
                    {
                        // Only the first piece is kept: "abc-def" gives "abc", and text without
                        // '-' comes back whole.
                        string[] arr = extend_info.info.Split(new char[] { '-' });
                        return arr[0];
                    }
                    else
                    {
                        RomanStaticInfo.ErrorLog(" info in  root " + root + " does not exist " );
                        return ERROR_EMPTY_DATA;
                    }

                case ExtendsStatisticType.EMOTION:
                    // attr is checked but emotion is not, so a null or empty emotion list throws.
                    if (extend_info.attr != null)
                    {
                        return extend_info.attr.emotion[0];
                    }
                    else
                    {
                        RomanStaticInfo.ErrorLog(" info in  root " + root + " does not exist "  );
                        return ERROR_EMPTY_DATA;
                    } 
            }
        }

        // Reached when no record was found or the type has no case above; the method then returns
        // null.
        RomanStaticInfo.ErrorLog("Расширенная информация о корне отсутствует!");

        return null;

    }
    
    public int GetIDByRoot ()
    {
        // The result comes from the letter table in StatisticData.GetIDByRoot using this item's
        // root string, not from root_id.
        return StatisticData.GetIDByRoot(root);
    }   
}

/// <summary>
/// For WORDS, GetRootNameByStat shows the lemma text of the first entry in a root's lemmas list.
/// </summary>
[System.Serializable]
public class DC_LemmaInfo
{
    public string lemma_id;
    public string lemma;
}

// -------------------------------------------
// -------------------------------------------
// -------------------------------------------

/// <summary>
/// Строчка таблицы "Расшифровка корней"
/// </summary>
[System.Serializable]
public class DC_RootInfoDictionaryTable
{
    public string name;
    public List <DC_RootTableShortInfo> info;
}


//=======================================
//=======================================

/// <summary>
/// Массив коротких таблиц по цветам - никак иначе и хуету про лейблы не придумать
/// </summary>
[System.Serializable]
public class DC_RootTableShortInfoArray
{
    /// <summary>
    /// Each inner list is one group of short tables.
    /// </summary>
    public List<List<DC_RootTableShortInfo>> infos;
}


/// <summary>
/// Таблица одного корня одного цвета за  некоторое время
/// </summary>
[System.Serializable]
public class DC_RootLineStatisticShortInfo
{
    public string date;
    /// <summary>
    /// Null by default. GetUniqueListRootsInList skips a line list whose first entry has no
    /// short_info.
    /// </summary>
    public DC_RootTableShortInfo short_info = null;
}

//========================================================

/// <summary>
/// Таблица корня по цвету
/// </summary>
[System.Serializable]
    public class DC_RootTableShortInfo
    {
        /// <summary>
        /// Color is a struct, so reading this field gives a copy; to change it, assign a whole
        /// Color.
        /// </summary>
        public Color color = Color.black;
        public string date;
        public string root_link_label;
        public string root;
        public string description;
        public float percent;
        public float sort_info;
        public int position;
        public int color_info;
    }

//===================================================================
//===================================================================


[System.Serializable]
public class DC_EmotionInfo
{
    /// <summary>
    /// The enum values 0 to 6 follow declaration order and are not the ID property: SADNESS is 0
    /// here but has ID 2.
    /// </summary>
    public enum EmotionType
    {
        SADNESS = 0,
        FEAR = 1,
        ANGER = 2,
        JOY = 3,
        CONTEMPT = 4,
        DISGUST = 5,
        SURPRISE = 6
    }

    public EmotionType type;
    public float perc;
    public string root;
    public string outer_name;

    /// <summary>
    /// Only type is set. perc, root and outer_name keep their defaults of 0 and null until
    /// assigned.
    /// </summary>
    public DC_EmotionInfo(EmotionType outer_type)
    {
        type = outer_type;
    }

    public Color color
    {
        get
        {
            // Each type takes the color whose id equals its ID property; ANGER, for example, uses
            // 17. A value outside the enum falls through to black.
            switch(type)
            {
                case EmotionType.CONTEMPT:
                    return CaltevexColors.GetColorFromID(4);
                case EmotionType.ANGER:
                    return  CaltevexColors.GetColorFromID(17);
                case EmotionType.DISGUST:
                    return  CaltevexColors.GetColorFromID(20);
				case EmotionType.FEAR:
                    return  CaltevexColors.GetColorFromID(3);
                case EmotionType.JOY:
                   return   CaltevexColors.GetColorFromID(11);
                case EmotionType.SADNESS:
                    return   CaltevexColors.GetColorFromID(2);
                case EmotionType.SURPRISE:
                     return  CaltevexColors.GetColorFromID(22);
            }

                return Color.black;

        }
    }

    public int ID
    {
        get{

            switch(type)
            {
                case EmotionType.CONTEMPT:
                    return 4;
                case EmotionType.ANGER:
                    return  17;
                case EmotionType.DISGUST:
                    return  20;
				case EmotionType.FEAR:
                    return   3;
                case EmotionType.JOY:
                   return    11;
                case EmotionType.SADNESS:
                    return   2;
                case EmotionType.SURPRISE:
                     return  22;
            }

            // Values outside the enum get 2, the SADNESS id, while name returns string.Empty for
            // the same input.
            return  2;
        }
    }

    public string name
    {
        get
        {
            switch(type)
            {
                case EmotionType.CONTEMPT:
                    return "Презрение";
                case EmotionType.ANGER:
                    return  "Гнев";
                case EmotionType.DISGUST:
                    return  "Отвращение";
                case EmotionType.FEAR:
                    return   "Страх";
                case EmotionType.JOY:
                    return    "Радость";
                case EmotionType.SADNESS:
                    return   "Грусть";
                case EmotionType.SURPRISE:
                    return  "Удивление";
            }

            return string.Empty;
        }
    }
}

[System.Serializable]
public class DC_InstinctInfo
{
    /// <summary>
    /// The enum values 0 to 8 are not the ID property: MATERNAL is 7 here but has ID 13.
    /// </summary>
    public enum InstinctType
    {
        TARGET_LOOSE = 0,
        WATCH = 1,
        FORGET = 2, 
        PLEASURE = 3,
        KEEP = 4,
        VIGILANCE_LOOSE = 5,
        ATTENTION = 6,
        MATERNAL = 7,
        HUNTER = 8
    }
    
    public InstinctType type;
    public float perc;
    public string root;
    public string outer_name;

    public DC_InstinctInfo(InstinctType outer_type)
    {
        type = outer_type;
    }

    public Color color
    {
        get{

           // The color id equals ID for all nine types; HUNTER, for example, uses 21. Values
           // outside the enum give black.
           switch(type)
            {
                case InstinctType.TARGET_LOOSE:
                    return CaltevexColors.GetColorFromID(2);
                case InstinctType.WATCH:
                    return  CaltevexColors.GetColorFromID(3);
                case InstinctType.FORGET:
                    return  CaltevexColors.GetColorFromID(4);
				case InstinctType.PLEASURE:
                    return   CaltevexColors.GetColorFromID(11);
                case InstinctType.KEEP:
                   return    CaltevexColors.GetColorFromID(17);
                case InstinctType.VIGILANCE_LOOSE:
                    return   CaltevexColors.GetColorFromID(20);
                case InstinctType.ATTENTION:
                     return  CaltevexColors.GetColorFromID(22);
                case InstinctType.MATERNAL:
                     return  CaltevexColors.GetColorFromID(13);
                case InstinctType.HUNTER:
                     return  CaltevexColors.GetColorFromID(21);
            }

            return Color.black;

        }
    }

    public int ID
    {
        get{

            switch(type)
            {
                case InstinctType.TARGET_LOOSE:
                    return 2;
                case InstinctType.WATCH:
                    return 3;
                case InstinctType.FORGET:
                    return  4;
                case InstinctType.PLEASURE:
                    return    11;
                case InstinctType.KEEP:
                    return    17;
                case InstinctType.VIGILANCE_LOOSE:
                    return   20;
                case InstinctType.ATTENTION:
                    return  22;
                case InstinctType.MATERNAL:
                    return   13;
                case InstinctType.HUNTER:
                    return   21;
            }

            // The fallback is 1, a value that none of the nine types returns from ID.
            return  1;
        }
    }

    public string name
    {
        get
        {
            switch(type)
            {
                case InstinctType.TARGET_LOOSE:
                    return "Потеря цели";
                case InstinctType.WATCH:
                    return  "Стеречь";
                case InstinctType.FORGET:
                    return  "Забыть ненужное";
                case InstinctType.PLEASURE:
                    return    "Наслаждение";
                case InstinctType.KEEP:
                    return   "Держать цель";
                case InstinctType.VIGILANCE_LOOSE:
                    return   "Потеря бдительности";
                case InstinctType.ATTENTION:
                    return  "Внимание к новому";
                case InstinctType.MATERNAL:
                    return  "Материнский";
                case InstinctType.HUNTER:
                    return "Охотник";
            }

            return string.Empty;
        }
    }
}

[System.Serializable]
public class DC_ActivityInfo
{
    public enum ActivityType
    {
        TRANSITION = 0,
        STATE = 1
    }

    public ActivityType type;
    public float perc;
    public string root;

    public DC_ActivityInfo(ActivityType outer_type)
    {
        type = outer_type;
    }

    public Color color
    {
        get
        {
            // The color starts opaque black, so any type without a case stays black.
            Color color = new Color(0,0,0,1); 

            switch(type)
            {
                // TRANSITION is pure green (0,1,0) and STATE is magenta (1,0,1), both with alpha
                // 1.
                case ActivityType.TRANSITION:
                    color.r = 0;
                    color.g = 1;
                    color.b = 0;
                    break;
                case ActivityType.STATE:
                    color.r = 1;
                    color.g = 0;
                    color.b = 1;
                    break;
            }
            return color;
        }
    }

    public string name
    {
        get
        {
            switch(type)
            {
                case ActivityType.TRANSITION:
                    return "Переход";
                case ActivityType.STATE:
                    return  "Состояние";
            }

            return string.Empty;
        }
    }

}

[System.Serializable]
public class DC_StrengthVector
{
    public enum StrengthVectorType
    {
        POINT = 0,
         LINE = 1,
         SURFACE = 2,
         SPACE = 3,
         CONSCIOUSNESS = 4
    }

    public StrengthVectorType type;
    public float perc;
    public string root;

    public DC_StrengthVector(StrengthVectorType outer_type)
    {
        type = outer_type;
    }

    public Color color
    {
        get
        {
            Color color = new Color(0,0,0,1); 

            switch(type)
            {
                case StrengthVectorType.POINT:
                    color.r = 0.2f;
                    color.g = 0.2f;
                    color.b = 0.2f;
                    break;
                 case StrengthVectorType.LINE:
                    color.r = 0.3568f;
                    color.g = 0.3568f;
                    color.b = 0.3568f;
                     break;
                 case StrengthVectorType.CONSCIOUSNESS:
                    color.r = 1;
                    color.g = 1;
                    color.b = 1;
                     break;
                 case StrengthVectorType.SPACE:
                    color.r = 0.8392f;
                    color.g = 0.8392f;
                    color.b = 0.8392f;
                    break;
                 case StrengthVectorType.SURFACE:
                    color.r = 0.5176f;
                    color.g = 0.5176f;
                    color.b = 0.5176f;
                     break;
            }
            return color;
        }
    }

    public string name
    {
        get
        {
            switch(type)
            {
                 case StrengthVectorType.POINT:
                    return "Точка";
                 case StrengthVectorType.LINE:
                    return  "Линия";
                case StrengthVectorType.CONSCIOUSNESS:
                    return  "Сознание";
                case StrengthVectorType.SPACE:
                    return   "Пространство";
                case StrengthVectorType.SURFACE:
                    return   "Поверхность";
            }

            return string.Empty;
        }
    }
}

[System.Serializable]
public class StatisticAnalysisData
{
        public string hex_info;
        public string hex_name;
        public string hex_statInfo;
        public List<string> result;
}

[System.Serializable]
public class DC_Insularity
{

    public enum InsularityType
    {
        INSIDE = 0,
        OUTSIDE = 1
    }

    public InsularityType type;
    public float perc;
    public string root;

    public DC_Insularity(InsularityType outer_type)
    {
        type = outer_type;
    }

    public Color color
    {
        get
        {
            Color color = new Color(0,0,0,1); 

            // INSIDE is red (1,0,0) and OUTSIDE is cyan (0,1,1), both opaque. Anything else stays
            // black.
            switch(type)
            {
                case InsularityType.INSIDE:
                    color.r = 1;
                    color.g = 0;
                    color.b = 0;
                    break;
                case InsularityType.OUTSIDE:
                    color.r = 0;
                    color.g = 1;
                    color.b = 1;
                    break;
            }
            return color;
        }
    }

    public string name
    {
        get
        {
            switch(type)
            {
                case InsularityType.INSIDE:
                    return "Внутрь";
                case InsularityType.OUTSIDE:
                    return  "Наружу";
            }

            return string.Empty;
        }
    }
}


//=========================================================
//================================================

    /// <summary>
    /// Функции над строками: получение всех слов из строки, разделение текста на слова без знаков препинания. Разделывает на слова: выбрасывает все знаки препинания и оставляет только слова. Урезание суффиксов и избавление от знаков препинания в словах. Производит операции сравнения строк.
    /// </summary>
    public class StringUtils  {

		/// <summary>
		/// Получает массив всех слов без зануполнителей.
		/// </summary>
		/// <returns>массив всех слов без зануполнителей без знаков препинания и суффиксов</returns>
		/// <param name="input">входная строка</param>
		public static string[] GetWords(string input) {
			// The pattern can produce zero-length matches at word boundaries, such as right after
			// a word before a comma, so empty values are filtered below. \w matches Unicode
			// letters, so Cyrillic words match too. A null input makes Regex.Matches throw
			// ArgumentNullException.
			MatchCollection matches = Regex.Matches (input, @"\b[\w']*\b");
 
			// Trimming runs after the empty filter, cutting each word at its first apostrophe:
			// "hi, don't stop" gives ["hi", "don", "stop"].
			var words =
				from m in matches.Cast<Match>()
				where !string.IsNullOrEmpty(m.Value)
				select TrimSuffix(m.Value);
			return words.ToArray();
		}

		/// <summary>
		/// Урезание суффиксов.
		/// </summary>
		/// <returns>Урезанное слово строкой</returns>
		/// <param name="word">слово с суффиксом</param>
		private static string TrimSuffix(string word) {
			// Only the first apostrophe matters: "rock'n'roll" becomes "rock", and a word with no
			// apostrophe is returned unchanged.
			int apostropheLocation = word.IndexOf('\'');
			if (apostropheLocation != -1) 
			{
				word = word.Substring(0, apostropheLocation);
			}

			return word;
		}


    }
