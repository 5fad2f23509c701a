/*
 * Static helpers keep per-user data under MainModel.application_folder: a log, avatar images, an
 * unread-count settings file, and the main and user spell-check dictionaries.
 * CheckMainDirectoryExist creates the ApplicationData and per-user folders and points the static
 * relative paths into the Login.user_id folder, so methods using those paths fall back to the
 * root-level defaults until it has run. Dictionaries are read through AsyncFileStream, whose
 * ProcessComplete event passes the text, with special characters blanked, to SpellChecking. Images
 * picked from disk, the native gallery or the launcher all end in
 * MainController.OnImageBytesCreated.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

public class FileSaver {

  private const string MAIN_DIRECTORY = "ApplicationData";
  /// <summary>
  /// Shared streams: every method that opens one closes it again before it returns normally, so no
  /// stream stays open between calls.
  /// </summary>
  private static StreamWriter writer;
  private static StreamReader reader;
  private static Thread dictionary_thread;
  /// <summary>
  /// Last avatar or received image read from disk; the CustomImage built from it holds a reference
  /// to this same array.
  /// </summary>
  private static byte[] image_bytes;

  void Start ()
  {
  }

  /// <summary>
  /// These relative paths are appended directly to application_folder, so that folder string is
  /// expected to end with a path separator.
  /// </summary>
  private static string MAIN_RESOURCES_DIRECTORY = "Resource";
  private static string MAIN_LOG_FILE = "ApplicationData/main.log";
  private static string TEXT_FOR_PARSE = "ApplicationData/parse.txt";
  private static string IMAGE_FOR_AVATAR = "ApplicationData/img.jpg";
  private static string SETTINGS_FILE = "ApplicationData/unread_status.settings";
  private static string DICTIONARY_FILE = "ApplicationData/main_dictionary.txt";
  /// <summary>
  /// Starts with a slash because it is appended after the user id folder; CheckMainDirectoryExist
  /// never rewrites it.
  /// </summary>
  private static string USER_DICTIONARY = "/user_dictionary.txt";

  private static string buffer = string.Empty;
  private static string log_history = string.Empty;

  public static string GetAppDataPath ()
  {
    return MainModel.application_folder + MAIN_DIRECTORY;
  }

  /// <summary>
  /// Creates the Resource folder on first access, so MainHeadPath and SaveMainHead always refer to
  /// an existing directory.
  /// </summary>
  public static string resource_directory {
    get {
      if (!Directory.Exists (MainModel.application_folder + FileSaver.MAIN_RESOURCES_DIRECTORY)) {
        Directory.CreateDirectory (MainModel.application_folder + FileSaver.MAIN_RESOURCES_DIRECTORY);
      }

      return MainModel.application_folder + FileSaver.MAIN_RESOURCES_DIRECTORY;
    }
  }

  public static bool MainHeadExists()
  {
    return File.Exists(resource_directory + "/Woman_AndroidV2.unity3d");
  }

  public static string MainHeadPath()
  {
    return resource_directory + "/Woman_AndroidV2.unity3d";
  }

  public static void SaveMainHead(byte[] data)
  {
    File.WriteAllBytes(resource_directory + "/Woman_AndroidV2.unity3d", data);
  }

  /// <summary>
  /// Besides creating folders, this rewrites five shared paths. For user id "42", MAIN_LOG_FILE
  /// becomes "ApplicationData/42/main.log"; a later call under another user id moves all five to
  /// that user's folder.
  /// </summary>
  private static void CheckMainDirectoryExist ()
  {
    if (!Directory.Exists (MainModel.application_folder + FileSaver.MAIN_DIRECTORY)) {
      Directory.CreateDirectory (MainModel.application_folder + FileSaver.MAIN_DIRECTORY);
    }
    if (!Directory.Exists (MainModel.application_folder + "ApplicationData/" + Login.user_id)) {
      Directory.CreateDirectory (MainModel.application_folder + "ApplicationData/" + Login.user_id);
    }
    MAIN_LOG_FILE = "ApplicationData/" + Login.user_id + "/main.log";
    TEXT_FOR_PARSE = "ApplicationData/" + Login.user_id + "/parse.txt";
    IMAGE_FOR_AVATAR = "ApplicationData/" + Login.user_id + "/img.jpg";
    SETTINGS_FILE = "ApplicationData/" + Login.user_id + "/unread_status.settings";
    DICTIONARY_FILE = "ApplicationData/" + Login.user_id + "/main_dictionary.txt";
  }

  /// <summary>
  /// An existing file is read asynchronously in 1,000,000-byte chunks and SpellChecking is
  /// initialized from the completion callback; with no file it is initialized at once with an empty
  /// string.
  /// </summary>
  public static void GetLocalDictionary ()
  {
    CheckMainDirectoryExist ();
    if(File.Exists (MainModel.application_folder + FileSaver.DICTIONARY_FILE))
    {
      AsyncFileStream fs = new AsyncFileStream (MainModel.application_folder + FileSaver.DICTIONARY_FILE, 1000000, false);
      fs.ProcessComplete += MainDictionaryReadComplete;
      fs.ReadLine ();
    }
    else{
      SpellChecking.InitDictionary(string.Empty);
    }

  }

  /// <summary>
  /// A missing user dictionary is created holding only a header line, and the checker starts empty;
  /// an existing one is read asynchronously like the main dictionary.
  /// </summary>
  public static void GetUserDictionary()
  {
    if(!File.Exists (MainModel.application_folder + "ApplicationData/" + Login.user_id + FileSaver.USER_DICTIONARY)) {
      AsyncFileStream fs = new AsyncFileStream (MainModel.application_folder + "ApplicationData/" + Login.user_id + FileSaver.USER_DICTIONARY, 0, false, true);
      fs.WriteFile (MainModel.application_folder + "ApplicationData/" + Login.user_id + FileSaver.USER_DICTIONARY, GetBytes("****User Dictionary****"));
      SpellChecking.InitUserDictionary(string.Empty);
    }
    else {
      AsyncFileStream fs = new AsyncFileStream (MainModel.application_folder + "ApplicationData/" + Login.user_id + FileSaver.USER_DICTIONARY, 1000000, false);
      fs.ProcessComplete += UserDictionaryReadComplete;
      fs.ReadLine ();
    }
  }

  /// <summary>
  /// Copies the in-memory form of each char with no text encoding, two bytes per char, so "ab"
  /// gives 4 bytes.
  /// </summary>
  static byte[] GetBytes(string str)
  {
    var bytes = new byte[str.Length * sizeof(char)];
    System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
    return bytes;
  }

  /// <summary>
  /// In write mode the AsyncFileStream constructor opens no stream and ignores its path; WriteFile
  /// creates or truncates the dictionary file at whatever DICTIONARY_FILE currently holds.
  /// </summary>
  public static void SaveLocalDictionary (byte[] data)
  {

    AsyncFileStream fs = new AsyncFileStream (MainModel.application_folder, 1000000, false, true);
    fs.WriteFile (MainModel.application_folder + FileSaver.DICTIONARY_FILE, data);
  }

  /// <summary>
  /// The word always reaches the in-memory checker, but reaches the file only if it already exists;
  /// prefixing the newline keeps the file free of a trailing newline.
  /// </summary>
  public static void WriteNewWordInMainDictionary(string word)
  {

    SpellChecking.AddWordToDictionary(word);
    if (File.Exists (MainModel.application_folder + FileSaver.DICTIONARY_FILE)) {
      File.AppendAllText (MainModel.application_folder + FileSaver.DICTIONARY_FILE, Environment.NewLine + word);
    }
  }

  /// <summary>
  /// Besides the local update, this queues a request to the Node.js agent whose key is the encoded
  /// JSON {"words":"&lt;word&gt;"}.
  /// </summary>
  public static void WriteNewWordInUserDictionary(string word)
  {

    SpellChecking.AddWordToUserDictionary(word);
    string json = "{\"words\":\"" + word + "\"}";
    QueueServerRequestData data = new QueueServerRequestData ();
    data.queueAgent = Agent.NODE_JS_AGENT;
    data.queueMethod = Method.ADD_NEW_WORD_FROM_USER;
    data.queueKey = Caltevex.Lib.EncodeJsonString(json);
    data.timeout = 0.02f;
    MainModel.instance.AddQueueRequest(data);

    if (File.Exists (MainModel.application_folder + "ApplicationData/" + Login.user_id + FileSaver.USER_DICTIONARY)) {
      File.AppendAllText (MainModel.application_folder + "ApplicationData/" + Login.user_id + FileSaver.USER_DICTIONARY, Environment.NewLine + word);
    }
  }

  /// <summary>
  /// The sender's lines field holds the whole file decoded as UTF-8; RemoveSpecialCharacters turns
  /// newlines into spaces, so SpellChecking receives space-separated words.
  /// </summary>
  static void MainDictionaryReadComplete (object sender, EventArgs e)
  {
    SpellChecking.InitDictionary(RemoveSpecialCharacters((sender as AsyncFileStream).lines));
  }

  static void UserDictionaryReadComplete (object sender, EventArgs e)
  {
    SpellChecking.InitUserDictionary(RemoveSpecialCharacters((sender as AsyncFileStream).lines));
  }

  /// <summary>
  /// Returns null when the user's folder or avatar.jpg is missing. image_hash is the SHA-1 digest
  /// of the file bytes written as 40 lowercase hex characters.
  /// </summary>
  public static CustomImage GetUserAvatar (string user_id)
  {
    if (!Directory.Exists (MainModel.application_folder + "ApplicationData/" + user_id)) {
      return null;
    }
    if (!File.Exists (MainModel.application_folder + "ApplicationData/" + user_id + "/avatar.jpg")) {
      return null;
    }
    FileSaver.image_bytes = File.ReadAllBytes (MainModel.application_folder + "ApplicationData/" + user_id + "/avatar.jpg");
    CustomImage img = new CustomImage (60, 60);
    img.image_bytes = FileSaver.image_bytes;

    SHA1 sha = SHA1.Create();
    img.image_hash = FileSaver.HexStringFromBytes(sha.ComputeHash(img.image_bytes));
    
    return img;
  }

  /// <summary>
  /// The old file is deleted first because FileMode.CreateNew throws if the file exists.
  /// is_big_avatar chooses between big_avatar.jpg and avatar.jpg in the current user's folder.
  /// </summary>
  public static void SaveImage (CustomImage image, bool is_big_avatar = false)
  {
    CheckMainDirectoryExist ();

    if (!Directory.Exists (MainModel.application_folder + "ApplicationData/" + Login.user_id)) {
      Directory.CreateDirectory (MainModel.application_folder + "ApplicationData/" + Login.user_id);
    }
    string path;
    if (is_big_avatar) {
      path = MainModel.application_folder + "ApplicationData/" + Login.user_id + "/big_avatar.jpg";
    } else {
      path = MainModel.application_folder + "ApplicationData/" + Login.user_id + "/avatar.jpg";
    }

    if (File.Exists (path)) {
      File.Delete (path);
    }

    SelriRio.Log (" Create image in " + path);
    // The byte[] overload of BinaryWriter.Write writes the raw bytes with no length prefix, so the
    // file holds exactly image_bytes.
    BinaryWriter bw = new BinaryWriter (new FileStream (path, FileMode.CreateNew, FileAccess.Write));
    bw.Write (image.image_bytes);
    bw.Close ();
  }

  /// <summary>
  /// Writes avatar.jpg for any user id, the same file GetUserAvatar reads back.
  /// </summary>
  public static void SaveImage (CustomImage image, string user_id)
  {

    CheckMainDirectoryExist ();

    if (!Directory.Exists (MainModel.application_folder + "ApplicationData/" + user_id)) {
      Directory.CreateDirectory (MainModel.application_folder + "ApplicationData/" + user_id);
    }

    if (File.Exists (MainModel.application_folder + "ApplicationData/" + user_id + "/avatar.jpg")) {
      File.Delete (MainModel.application_folder + "ApplicationData/" + user_id + "/avatar.jpg");
    }


    BinaryWriter bw = new BinaryWriter (new FileStream (MainModel.application_folder + "ApplicationData/" + user_id + "/avatar.jpg", FileMode.CreateNew, FileAccess.Write));
    bw.Write (image.image_bytes);
    bw.Close ();
  }

  /// <summary>
  /// Each byte becomes two lowercase hex digits, so {0x0A, 0xFF} gives "0aff".
  /// </summary>
  public static string HexStringFromBytes(byte[] bytes)
  {
    var sb = new StringBuilder();
    foreach (byte b in bytes)
    {
      var hex = b.ToString("x2");
      sb.Append(hex);
    }
    return sb.ToString();
  }

  /// <summary>
  /// Opens the native album picker; its result arrives in PickImageFinished.
  /// </summary>
  public static void BrowseImage ()
  {
    NPBinding.MediaLibrary.PickImage(VoxelBusters.NativePlugins.eImageSource.ALBUM, 1f, PickImageFinished);
  }


  /// <summary>
  /// CANCELLED only hides the loading indicator and falls through to start the coroutine, which
  /// does nothing when _image is null. FAILED hides it, shows a modal error message and returns.
  /// </summary>
  private static void PickImageFinished ( VoxelBusters.NativePlugins.ePickImageFinishReason _reason, Texture2D _image )
  {
    Debug.LogError ( "Request to pick image from gallery finished. Reason for finish is " + _reason + "." );
    
    if ( _reason == VoxelBusters.NativePlugins.ePickImageFinishReason.CANCELLED )
    {
      EventDispatcher.SendEvent (EventName.LoadingHide);
    }
    if ( _reason == VoxelBusters.NativePlugins.ePickImageFinishReason.FAILED )
    {
      EventDispatcher.SendEvent (EventName.LoadingHide);
      EventDispatcher.SendEvent (EventName.WindowModalShow,
        WindowName.MODAL_MESSAGE,
        0,
        "Произошла ошибка, попробуйте выбрать другой файл");
      return;
    }
    // StartCoroutine is a MonoBehaviour method, so this static class runs the coroutine on
    // Main.instance.
    Main.instance.StartCoroutine(SetupImageInEditor(_image));

  }


  /// <summary>
  /// After a 0.2-second wait the avatar gets the texture and its raw pixel data, which is not an
  /// encoded image file, and file_extension stays null.
  /// </summary>
  private static IEnumerator SetupImageInEditor(Texture2D _image)
  {
    yield return new WaitForSeconds(0.2f);

    if (_image != null) {
      Debug.LogError (" Image " + _image);
      Debug.LogError (" image width " + _image.width);
      Debug.LogError (" image " + _image.height);
      Debug.LogError (" Image size " + Profiler.GetRuntimeMemorySize (_image));

      CustomImage avatar = new CustomImage(60, 60);
      avatar.texture = _image;
      avatar.image_bytes = _image.GetRawTextureData ();
      MainController.OnImageBytesCreated(avatar);
    }
  }

  /// <summary>
  /// Only asks the launcher to show a file picker filtered to .txt files.
  /// </summary>
  public static void LoadTxtForStatistic ()
  {
    LauncherConnector.instance.ShowFileManager("Выберите текстовый файл", "*.txt");
  }

  /// <summary>
  /// A missing path does nothing. The extension includes the dot, so "photo.png" gives ".png".
  /// </summary>
  public static void OnImageRecieve (string path)
  {
    if (File.Exists (path)) {
      image_bytes = File.ReadAllBytes (path);

      CustomImage avatar = new CustomImage(60, 60);
      avatar.file_extension = Path.GetExtension(path);
      avatar.image_bytes = image_bytes;
      MainController.OnImageBytesCreated(avatar);
    }
  }

  /// <summary>
  /// Adds a timestamped line to the buffer, then SaveLog rewrites the whole log file.
  /// </summary>
  public static void WriteLog(string log)
  {
    SelriRio.InfoLog(" Write Log " );
    buffer += "\n"  + DateTime.Now.ToString()  + " : " + log;
    FileSaver.SaveLog ();
  }

  /// <summary>
  /// Truncates the log file to a single header line.
  /// </summary>
  public static void ClearLog()
  {
    writer = File.CreateText (MainModel.application_folder + FileSaver.MAIN_LOG_FILE);
    writer.WriteLine ("---------Start Log---------");
    writer.Close ();
  }

  
  /// <summary>
  /// ReadLog must run first because CreateText truncates the file; the history and the buffer are
  /// then written back together and the buffer is emptied.
  /// </summary>
  public static void SaveLog()
  {
    FileSaver.ReadLog ();
    SelriRio.InfoLog ("Save Log " + MainModel.application_folder + FileSaver.MAIN_LOG_FILE );
    writer = File.CreateText (MainModel.application_folder + FileSaver.MAIN_LOG_FILE);
    writer.WriteLine (log_history + "\n" + buffer);
    writer.Close ();
    buffer = string.Empty;
  }


  /// <summary>
  /// A file over 100,000 bytes is reset to its header before it is read. Lines of length 0 or 1 are
  /// dropped, so the blank lines left by "\n" separators do not pile up across saves.
  /// </summary>
  public static void ReadLog()
  {
    log_history = string.Empty;
    if (File.Exists  (MainModel.application_folder + FileSaver.MAIN_LOG_FILE)) {
      System.IO.FileInfo myFile = new System.IO.FileInfo (MainModel.application_folder + FileSaver.MAIN_LOG_FILE);
      if (myFile.Length > 100000) {
        FileSaver.ClearLog ();
      }
      reader = File.OpenText (MainModel.application_folder + FileSaver.MAIN_LOG_FILE);
      string line = reader.ReadLine ();
      while (line != null) {
        if (line.Length > 1) {
          log_history += line + "\n";
        }
        line = reader.ReadLine ();
      }
      reader.Close ();
    }
  }

  /// <summary>
  /// Joins the non-empty lines, each preceded by a space, cleans the text and sends it in a
  /// TxtForParse with the TxtFileLoaded event; a missing path sends nothing.
  /// </summary>
  public static void SetTextForParse (string path)
  {
    if (File.Exists (path)) {
      reader = File.OpenText (path);
      string line = reader.ReadLine ();
      string str = string.Empty;
      int i = 0;
      while (line != null) {
        if (line.Length > 0) {
          str += " " + line;
          i++;
        }
        line = reader.ReadLine ();
      }
      reader.Close ();

      TxtForParse txt = new TxtForParse();
      txt.text =  RemoveSpecialCharacters(str);
      EventDispatcher.SendEvent(EventName.TxtFileLoaded, txt);

    }
  }

  /// <summary>
  /// Each line has the form owner:friend:count. "7:15:3" sets friend 15's unread count to 3 only
  /// when the owner id is "7" and 15 is in friends. A non-numeric count makes int.Parse throw. The
  /// update event is sent only when the file exists.
  /// </summary>
  public static void GetLocalSettings (LocalSettingsType type)
  {

    switch (type) {
    case LocalSettingsType.UNREAD_MESSAGES:
      if (File.Exists (MainModel.application_folder + FileSaver.SETTINGS_FILE)) {
        reader = File.OpenText (MainModel.application_folder + FileSaver.SETTINGS_FILE);
        string line = reader.ReadLine ();
        while (line != null) {
          if (line.Length > 1) {
            string user_own_id = line.Split (':') [0];
            if (user_own_id == UserData.ownerUser.id) {
              string user_id = line.Split (':') [1];
              int messages_count = int.Parse (line.Split (':') [2]);
              if(MainModel.instance.friends.ContainsKey(user_id)) {
                MainModel.instance.friends [user_id].user_chat.unread_messages_count = messages_count;
              }
            }
          }
          line = reader.ReadLine ();
        }
        reader.Close ();
        EventDispatcher.SendEvent (EventName.UpdateUnreadMessages);
      }
      break;

    }
  }


  /// <summary>
  /// Rewrites the file with one line per friend, using Login.user_id as the owner; nothing happens
  /// while friends is null.
  /// </summary>
  public static void SaveLocalSettings (LocalSettingsType type)
  {
    switch (type) {
    case LocalSettingsType.UNREAD_MESSAGES:
      if (MainModel.instance.friends != null) {
        if (File.Exists (MainModel.application_folder + FileSaver.SETTINGS_FILE)) {
          File.Delete (MainModel.application_folder + FileSaver.SETTINGS_FILE);
        }
        writer = File.CreateText (MainModel.application_folder + FileSaver.SETTINGS_FILE);
        foreach (KeyValuePair<string, UserModel> friend in MainModel.instance.friends) {
          writer.WriteLine (Login.user_id + ":" + friend.Key + ":" + friend.Value.user_chat.unread_messages_count);
        }
        writer.Close ();
      }
      break;
    }
  }

  /// <summary>
  /// Keeps digits, letters, apostrophes and spaces and replaces every other char with a space, so
  /// the length never changes: "don't-stop!" becomes "don't stop ".
  /// </summary>
  public static string RemoveSpecialCharacters(string str) {
    StringBuilder sb = new StringBuilder();
    foreach (char c in str)
    {
      if ((c >= '0' && c <= '9') || char.IsLetter(c) || (c == '\'') || (c == ' '))
      {
        sb.Append(c);
      }
      else 
      {
        sb.Append(' ');
      }
      
    }
    return sb.ToString();
  }
}


/// <summary>
/// Carries the cleaned text as the TxtFileLoaded event payload.
/// </summary>
public class TxtForParse {
  public string text;
}

/// <summary>
/// Reads a whole file in bufferSize chunks through BeginRead, appends each chunk decoded as UTF-8
/// to lines, and raises ProcessComplete after a short read. When write is true it opens no read
/// stream, and WriteFile does the writing.
/// </summary>
public class AsyncFileStream
{

  private FileStream readFS = null;
  /// <summary>
  /// Делегат, описывающий вид метода для вызова по окончанию асинхронного чтения из файла
  /// </summary>
  /// <param name="sender">Объект вызвавший событие</param>
  /// <param name="e">Параметры сообщения</param>
  public delegate void ActionCompletedDelegate(object sender, EventArgs e);
  /// <summary>
  /// Событие вызваемое по окончанию асинхронного чтения из потока
  /// </summary>
  public event ActionCompletedDelegate ProcessComplete;
  private FileStream writeFS = null;
  private int bufferSize;
  private bool Encrypt;
  private byte[] _dataBuffer;
  private byte[] _readBuffer;
  private int numberOfBytesRead = 0;
  public string lines = string.Empty;
  public AsyncFileStream(string fileName, int bSize, bool encrypt, bool write = false)
  {
    //Создаём буфер на основе размера параметра bSize
    _dataBuffer = new byte[bSize];
    bufferSize = bSize;
    Encrypt = encrypt;
    if (!write) {
      // FileMode.Open throws for a missing file, so callers check that it exists before
      // constructing the stream.
      readFS = new FileStream (fileName, FileMode.Open, FileAccess.ReadWrite);
    }
  }

  /// <summary>
  /// Each call allocates a new buffer and passes the stream and the buffer through the async state
  /// to ReadCallBack.
  /// </summary>
  public void ReadLine()
  {
    byte[] readBuffer = new byte[bufferSize];
    readFS.BeginRead(readBuffer, 0, readBuffer.Length, ReadCallBack, new object[]{readFS, readBuffer});
  }

  /// <summary>
  /// FileMode.Create truncates any existing file; WriteFileCallBack ends the write, then flushes
  /// and closes the stream.
  /// </summary>
  public void WriteFile(string path, byte[] out_data)
  {
    SelriRio.ErrorLog ("Write Dictionary path " + path);
    writeFS = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
    writeFS.BeginWrite (out_data, 0, out_data.Length, WriteFileCallBack, new object[]{writeFS});
  }

  public void WriteFileCallBack(IAsyncResult ar)
  {
    object[] data = (object[])ar.AsyncState;
    (data[0] as FileStream).EndWrite(ar);
    (data[0] as FileStream).Flush();
    (data[0] as FileStream).Close();
  }
  
  public void ReadCallBack(IAsyncResult ar)
  {
    //Данные, переданные в метод при помощи asyncResult.AsyncState
    object[] asyncResultState = (object[])ar.AsyncState;
    //Завершаем чтение из FileStream, лежащего в нулевом элементе asyncResultState, и проверяем сколько байт было прочитано
    int numberOfBytesRead = (asyncResultState[0] as FileStream).EndRead(ar);
    //Извлекаем буфер, который фактически содержит полученные данные
    byte[] dataBuffer = (byte[])asyncResultState[1];
    lines += System.Text.Encoding.UTF8.GetString(dataBuffer, 0, numberOfBytesRead);
    //Проверяем, считали ли мы данные из потока чтения (полностью)?
    if (numberOfBytesRead < bufferSize)
    {
      (asyncResultState[0] as FileStream).Close();
      //если да - то вызываем событие оповещающее читающую часть приложения об окончании чтения данных
      ProcessComplete(this, EventArgs.Empty);
      // For a 2,500,000-byte file with a 1,000,000-byte buffer, the reads return 1,000,000,
      // 1,000,000 and 500,000 bytes, and the third ends the loop. A file of exactly 1,000,000
      // bytes ends on a second read that returns 0.
      return;
    }
    //иначе опять выполняем метод ReadLine, повторяя цикл до тех пор,
    //пока в потоке чтения не закончатся данные
    ReadLine();
  }

  /// <summary>
  /// Unlike WriteFileCallBack, this leaves the stream open after flushing.
  /// </summary>
  public void WriteCallBack(IAsyncResult ar)
  {
    //Данные, переданные в метод при помощи asyncResult.AsyncState
    object[] asyncResultState = (object[])ar.AsyncState;
    //Завершаем запись в FileStream, лежащий в нулевом элементе asyncResultState
    (asyncResultState[0] as FileStream).EndWrite(ar);
    (asyncResultState[0] as FileStream).Flush();
  }
}
