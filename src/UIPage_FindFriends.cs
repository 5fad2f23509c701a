/*
 * Runs a friend search page whose filter choices live in static fields, so they survive when the
 * page object is destroyed and opened again. Show restores the controls from those statics and
 * either requests the user's current position or resolves the saved town to coordinates. Checkbox
 * and field changes write the controls back through InputFieldChanged. UserFind takes one of three
 * paths: an exact login check, a word that is first turned into a synonym group, or a plain
 * filtered search. Every reply arrives in JobResult, which matches the job by agent and method
 * name and then shows a message, opens another page or starts SearchForFriends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Caltevex;
using UnityEngine;
using UnityEngine.UI;

public class UIPage_FindFriends : MonoBehaviour
{
    /// <summary>
    /// Synonym group id taken from the lemma reply. SearchForFriends adds it as a group filter and
    /// then clears it, so it applies to one request only.
    /// </summary>
    public static string groupID;
    /// <summary>
    /// This and the following static g fields hold the filter state between page instances:
    /// InputFieldChanged writes them and Show reads them back.
    /// </summary>
    public static bool gCharFriend;
    public static string gWord;
    public static bool gSexSovmest;
    /// <summary>
    /// 0 means man, 1 means woman and 2 means any, matching the three sex checkboxes.
    /// </summary>
    public static int gSex;
    public static string gAgeFrom;
    public static string gAgeTo;
    public static bool gOnline;
    public static bool gDist;
    public static bool gTown;
    public static string gTownName;
    public string title;
    public CanvasGroup group1;
    public UIInputField labelInputName;
    public UICheckbox checkboxWord;
    public UIInputField labelInputWord;
    public UICheckbox checkboxSex;
    public UICheckbox checkboxOnline;
    public UICheckbox checkboxMan;
    public UICheckbox checkboxWoman;
    public UICheckbox checkboxAny;
    public UIInputField labelInputAgeFrom;
    public UIInputField labelInputAgeTo;
    public UICheckbox checkboxDist;
    public UICheckbox checkboxTown;
    public UIInputField labelTown;
    public UIButton buttonFind;
    private UIWindow window;

    private DC_User user;
    private DC_Group group;
    private DC_UserData curUserDist;
    /// <summary>
    /// Alpha given to a control that is shown as switched off by its paired control.
    /// </summary>
    private float alphaOff;
    /// <summary>
    /// Latitude and longitude strings that SearchForFriends sends for distance or town searches.
    /// They are filled either by the geoposition reply in JobResult or by the SetCoords callback.
    /// </summary>
    private CityCoords cityCoords;

    private void Awake()
    {
        alphaOff = 0.4f;
        window = transform.GetComponentInChildren<UIWindow>();
        // When the hide animation ends, the page destroys itself.
        window.callHideEnd = Remove;
        // Both handlers stay registered for as long as the page exists, so JobResult sees the
        // result of every dispatched job.
        EventDispatcher.Add(EventName.JobResult, JobResult);
        EventDispatcher.Add(EventName.InputFieldChanged, InputFieldChanged);
    }

    public void Show(object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);
        EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);
        // A third argument, when present, is taken as a group.
        if (args.Length > 2)
        {
            group = (DC_Group) args[2];
        }
        if (group != null)
        {
        }
        checkboxWord.check = gCharFriend;
        labelInputWord.text = gWord;
        checkboxSex.check = gSexSovmest;
        // Only the box matching gSex is checked; for example, gSex 2 checks only Any.
        checkboxMan.check = gSex == 0;
        checkboxWoman.check = gSex == 1;
        checkboxAny.check = gSex == 2;
        labelInputAgeFrom.text = gAgeFrom;
        labelInputAgeTo.text = gAgeTo;
        checkboxOnline.check = gOnline;
        checkboxDist.check = gDist;
        labelTown.text = gTownName;
        // With no saved town name, town search is turned off and the user's current position is
        // requested; the reply fills cityCoords later in JobResult.
        if (string.IsNullOrEmpty(labelTown.text))
        {
            gTown = false;
            // The geoposition reply writes lat and lng into this instance, so it has to exist
            // before that reply arrives.
            cityCoords = new CityCoords();
            EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.GET_USER_GEOPOSITION, "{}");
        }
        else
        {
            // Resolves the saved town name to coordinates asynchronously; SetCoords replaces
            // cityCoords when they arrive.
            GoogleMapAutocomplete.GetCityCoords(labelTown.text, SetCoords);
        }
        checkboxTown.check = gTown;
        // Writes the restored controls back into the statics and dims group1 if a name is already
        // typed.
        InputFieldChanged();
    }

    /// <summary>
    /// A non-empty word checks the word box and unchecks and dims the sexual preference box,
    /// because these two filters exclude each other. An empty word only unchecks the word box and
    /// restores the alpha.
    /// </summary>
    public void ChangeWordValue()
    {
        if (labelInputWord.text != string.Empty)
        {
            checkboxWord.check = true;
            checkboxSex.check = false;
            checkboxSex.GetComponentInChildren<CanvasGroup>().alpha = alphaOff;
        }
        else
        {
            checkboxWord.check = false;
            checkboxSex.GetComponentInChildren<CanvasGroup>().alpha = 1f;
        }
    }

    private void SetCoords(CityCoords coords)
    {
        cityCoords = coords;
    }

    public void Hide(object[] args)
    {
        EventDispatcher.SendEvent(EventName.LoadingHide);
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    public void UserFind()
    {
        //Если заполнен тестовый блок
        labelInputName.text = labelInputName.text.ToLower();
        if (labelInputName.text != string.Empty)
        {
            string id = labelInputName.text;
            // Searching for your own login returns silently, with no request and no loading
            // indicator.
            if (id == Login.login)
            {
                return;
            }
            EventDispatcher.SendEvent(EventName.LoadingShow);
            // The loading indicator shown above is hidden when JobResult gets the
            // isValidFriendCandidate reply.
            string json = "{\"user\": \"" + id + "\"}";
            EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, "isValidFriendCandidate", json);
        }
        else
        {
            if (MainModel.instance.stat_model.last_info != null && MainModel.instance.stat_model.last_info.Count == 0)
            {
            }
            //иначе если заполнено только слово-мысль
            if (!string.IsNullOrEmpty(labelInputWord.text))
            {
                string word = labelInputWord.text;
                word = word.ToLower();
                EventDispatcher.SendEvent(EventName.LoadingShow);

                // The word is sent as a one-element lemmas array. Its reply sets groupID and then
                // runs SearchForFriends.
                string json = "{\"lemmas\":[\"" + word + "\"]}";
                EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.GET_LEMMAS_SYN_GROUPS, json);
            }
            else
            {
                // With neither a name nor a word, the search uses only the filters.
                SearchForFriends();
            }
        }
    }

    //открыть окно выбора города
    public void OpenTownFromText()
    {
        checkboxTown.check = true;
        // Runs the town checkbox logic, so the distance box is unchecked and dimmed before the
        // town picker opens.
        CheckboxValueChanged(checkboxTown);
        MainController.Show_FindTown();
    }

    //открыть окно выбора города
    public void OpenFindTown(Toggle toggle)
    {
        StartCoroutine(_FindTown(toggle));
    }

    /// <summary>
    /// Waits 0.1 seconds, then opens the town picker only if the toggle is still on at that moment.
    /// </summary>
    private IEnumerator _FindTown(Toggle toggle)
    {
        yield return new WaitForSeconds(0.1f);
        if (toggle.isOn)
        {
            MainController.Show_FindTown();
        }
    }

    /// <summary>
    /// Handles two pairs that exclude each other: sexual preference against word, and distance
    /// against town. Checking one side unchecks the partner and dims it; unchecking restores full
    /// alpha.
    /// </summary>
    public void CheckboxValueChanged(UICheckbox checkbox)
    {
        #region красится текст при чек боксах

        if (checkbox == checkboxSex)
        {
            if (checkboxSex.check)
            {
                checkboxWord.check = false;
                labelInputWord.disabled = true;
                labelInputWord.GetComponent<CanvasGroup>().alpha = alphaOff;
            }
            else
            {
                labelInputWord.disabled = false;
                labelInputWord.GetComponent<CanvasGroup>().alpha = 1;
            }
        }
        if (checkbox == checkboxWord)
        {
            if (checkboxWord.check)
            {
                checkboxSex.check = false;
                checkboxSex.GetComponentInChildren<CanvasGroup>().alpha = alphaOff;
            }
            else
            {
                //очистка вводимого слова
                labelInputWord.text = string.Empty;
                checkboxSex.GetComponentInChildren<CanvasGroup>().alpha = 1f;
            }
        }
        if (checkbox == checkboxDist)
        {
            if (checkboxDist.check)
            {
                checkboxTown.check = false;
                labelTown.disabled = true;
                labelTown.GetComponent<CanvasGroup>().alpha = alphaOff;
                // A distance search needs the current position, so coordinates are reset and
                // requested again each time distance is checked.
                cityCoords = new CityCoords();
                EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.GET_USER_GEOPOSITION, "{}");
            }
            else
            {
                labelTown.disabled = false;
                labelTown.GetComponent<CanvasGroup>().alpha = 1;
            }
        }
        if (checkbox == checkboxTown)
        {
            if (checkboxTown.check)
            {
                checkboxDist.check = false;
                checkboxDist.GetComponentInChildren<CanvasGroup>().alpha = alphaOff;
            }
            else
            {
                checkboxDist.GetComponentInChildren<CanvasGroup>().alpha = 1f;
            }
        }
        #endregion

        #region запись конечного результата чекбоксов

        // Saves the new checkbox state into the statics.
        InputFieldChanged();
        #endregion
    }

    /// <summary>
    /// A typed name clears the word, and spaces are stripped from both fields before the statics
    /// are written. For example, "a b" becomes "ab".
    /// </summary>
    private void InputFieldChanged()
    {
        //names
        if (labelInputName.text.Length > 0)
        {
            labelInputWord.text = string.Empty;
        }

        if (!string.IsNullOrEmpty(labelInputName.text))
        {
            labelInputName.text = labelInputName.text.Replace(" ",string.Empty);
        }

        if (!string.IsNullOrEmpty(labelInputWord.text))
        {
            labelInputWord.text = labelInputWord.text.Replace(" ", string.Empty);
        }
        
        
        
        gCharFriend = checkboxWord.check;
        gWord = labelInputWord.text;
        gSexSovmest = checkboxSex.check;
        // Defaults to any. If both Man and Woman were checked, Woman wins because it is tested
        // last.
        gSex = 2;
        if (checkboxMan.check)
        {
            gSex = 0;
        }
        if (checkboxWoman.check)
        {
            gSex = 1;
        }
        gAgeFrom = labelInputAgeFrom.text;
        gAgeTo = labelInputAgeTo.text;
        gOnline = checkboxOnline.check;
        gDist = checkboxDist.check;
        gTown = checkboxTown.check;
        gTownName = labelTown.text;

        //Выпадение page1_group
        group1.alpha = 1f;
        // The other filters are dimmed and stop taking input while a name is entered, because the
        // name lookup in UserFind does not use them.
        group1.blocksRaycasts = true;
        if (labelInputName.text.Length > 0)
        {
            group1.alpha = alphaOff;
            group1.blocksRaycasts = false;
            return;
        }
    }

    /// <summary>
    /// Each branch matches a job by its method name (and, in most branches, its agent). The first
    /// four branches return or cannot match together.
    /// </summary>
    private void JobResult(object[] args)
    {
        var job = (DC_Job) args[0];
        if (job.method.agentName == Agent.JAVA_AGENT && job.method.name == "isValidFriendCandidate")
        {
            EventDispatcher.SendEvent(EventName.LoadingHide);
            string response = Lib.DecodeJsonString(job.result);
            //если запись пустая
            if (response.Contains("0"))
            {
                EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0,
                    "Нет запрашиваемого юзера");
                return;
            }
            //открываем информацию по пользователю
            EventDispatcher.SendEvent(EventName.WindowHide);
            EventDispatcher.SendEvent(EventName.WindowShow, "Page_FriendInfo", 0.5f);

            var list = new List<DC_User>();
            // The user id is the typed name, then "@", then UserData.server.
            DC_User friend = UserData.GetFriendByID(labelInputName.text + "@" + UserData.server);
            list.Add(friend);
            EventDispatcher.SendEvent(EventName.FriendInfoListUsers, list);
            return;
        }
        if (job.method.name == Method.SEARCH_FOR_FRIENDS)
        {
            EventDispatcher.SendEvent(EventName.LoadingHide);
            string response = Lib.DecodeJsonString(job.result);
            try
            {
                // The reply is parsed from the "response" wrapper. allFriends is then rebuilt,
                // with direct friends tagged side 1 and mirror friends side 2; null lists are
                // skipped. For example, 2 direct and 3 mirror friends give 5 entries with sides
                // 1,1,2,2,2.
                DC_SearchForFriends data = DataClass.ToObject<SearchFriendsWrapper>(response).response;
                data.allFriends = new List<DC_UserData>();
                if (data.directFriends != null)
                {
                    foreach (DC_UserData userData in data.directFriends)
                    {
                        userData.side = 1;
                        data.allFriends.Add(userData);
                    }
                }
                if (data.mirrorFriends != null)
                {
                    foreach (DC_UserData userData in data.mirrorFriends)
                    {
                        userData.side = 2;
                        data.allFriends.Add(userData);
                    }
                }
                // The merged result is stored in CISixFriends.data for the results page opened by
                // GetDistance.
                CISixFriends.data = data;
                
                if (data.allFriends.Count == 0)
                {
                    EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0,
                        "Не найдено ни одного кандидата");
                }
                else
                {
                    EventDispatcher.SendEvent(EventName.LoadingShow);
                    GetDistance();
                }
            }
            catch (Exception ex)
            {
                // A parse failure is only logged; the loading indicator has already been hidden.
                DebugLog.Write(DebugLogType.Error, ex.Message);
            }
            return;
        }


        if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_LEMMAS_SYN_GROUPS)
        {
            EventDispatcher.SendEvent(EventName.LoadingHide);
            string response = Lib.DecodeJsonString(job.result);
            DC_LemmasSynGroup data = DataClass.ToObject<DC_LemmasSynGroup>(response);
            if (data == null)
            {
                return;
            }
            // Only the first synonym group is used. If it cannot be a target, a message is shown
            // and no search is made.
            if (!data.response.groups[0].canBeTarget)
            {
                EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0,
                    "Критерий не определён\nвыберите другое слово");
                return;
            }
            Debug.LogError("set Group Id " + data.response.groups[0].group);
            groupID = data.response.groups[0].group.ToString();
            SearchForFriends();
            return;
        }
        if (job.method.agentName == Agent.JAVA_AGENT && job.method.name == Method.GET_DISTANCE_BETWEEN_USERS)
        {
            string response = Lib.DecodeJsonString(job.result);
            float result = Convert.ToSingle(response);
            // A zero distance is stored as 0.01, so a reply of "0" becomes 0.01.
            if (result == 0)
            {
                result = 0.01f;
            }
            curUserDist.distance = result;
            GetDistance();
        }
        if (job.method.agentName == Agent.JAVA_AGENT && job.method.name == Method.GET_USER_GEOPOSITION)
        {
            //координаты юзера получены
            string response = Lib.DecodeJsonString(job.result);
            var curGeoPosition = DataClass.ToObject<DC_Geoposition>(response);
            // Invariant culture keeps "." as the decimal separator. SearchForFriends inserts these
            // values unquoted into JSON, so a comma separator would break the request.
            cityCoords.lat = curGeoPosition.latitude.ToString(CultureInfo.InvariantCulture);
            cityCoords.lng = curGeoPosition.longitude.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Sends no request itself; it hides the loading indicator and opens the results cube page.
    /// </summary>
    private void GetDistance()
    {
        EventDispatcher.SendEvent(EventName.LoadingHide);
        MainController.Show_CubeFindFriends();
    }

    /// <summary>
    /// Builds the request JSON by concatenation in a fixed order. For example, with Online and
    /// Woman checked, no distance or town, and ages 18 and 30, it sends
    /// {"online":true,"sex":1,"sexualPreferences":false,"searchByDistance":false,"minAge":18,"maxAge":30}.
    /// </summary>
    private void SearchForFriends()
    {
        EventDispatcher.SendEvent(EventName.LoadingShow);

        string json = "{";
        Debug.LogError("SearchForFriends");
        if (!string.IsNullOrEmpty(groupID))
        {
            // The group key goes first and ends with a comma, so the online key can follow it
            // directly.
            json += "\"group\":" + groupID + ",\"onlyFree\":0,";
        }
        //онлайн ли
        json += "\"online\":" + checkboxOnline.check.ToString().ToLower();
        //пол
        if (checkboxMan.check)
        {
            json += ",\"sex\":0";
        }
        if (checkboxWoman.check)
        {
            json += ",\"sex\":1";
        }
        // Any adds no sex key, so the search is not filtered by sex.
        if (checkboxAny.check)
        {
            json += "";
        }
        json += ",\"sexualPreferences\":" + checkboxSex.check.ToString().ToLower();
        //в указанном городе
        if (checkboxDist.check || checkboxTown.check)
        {
            json += ",\"searchByDistance\":true";
            // Distance and town searches both use cityCoords, which comes from the geoposition
            // reply or from the chosen town.
            json += ",\"latitude\":" + cityCoords.lat;
            json += ",\"longitude\":" + cityCoords.lng;
        }
        else
        {
            json += ",\"searchByDistance\":false";
        }

        // Age texts are inserted unquoted, as JSON numbers.
        if (!string.IsNullOrEmpty(labelInputAgeFrom.text)) json += ",\"minAge\":" + labelInputAgeFrom.text;
        if (!string.IsNullOrEmpty(labelInputAgeTo.text)) json += ",\"maxAge\":" + labelInputAgeTo.text;

        json += "}";
        EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.SEARCH_FOR_FRIENDS, json);
        // Cleared after sending, so a later search without a word has no group filter.
        groupID = string.Empty;
    }


    void Update()
    {
        // Releasing Enter or keypad Enter runs the same search as the find button.
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            UserFind();
        }
    }
}
//===
[Serializable]
public class SearchFriendsWrapper
{
    /// <summary>
    /// Root of the search reply; JobResult reads only this field.
    /// </summary>
    public DC_SearchForFriends response;
}

public class DC_SearchForFriends
{
    public List<DC_UserData> directFriends;
    public List<DC_UserData> mirrorFriends;
    /// <summary>
    /// Not read from the reply as such: JobResult replaces it with the merged direct and mirror
    /// lists.
    /// </summary>
    public List<DC_UserData> allFriends;
}

class DC_LemmasSynGroup
{
    public DC_LemmasSynGroupResponse response;
}

class DC_LemmasSynGroupResponse
{
    public List<DC_LemmasSynGroupResponseGroup> groups;
}

class DC_LemmasSynGroupResponseGroup
{
    /// <summary>
    /// JobResult copies this into groupID as a string; canBeTarget decides whether the search runs.
    /// </summary>
    public int group;
    public bool canBeTarget;
}
