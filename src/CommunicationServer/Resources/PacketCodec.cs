/*
 * Converts between strings, fixed-length byte fields and flat byte images of the CommandPacket and
 * ResponsePacket structures, and holds the command names, status words and error message templates
 * used with them. Strings go through StringToBytes into zero-padded arrays sized to a field's
 * SizeConst, the filled structure is turned into one contiguous byte array by MarshalRequest or
 * MarshalResponse, and BytesToString reads a field back up to its first zero byte. ComputeChecksum
 * derives a number from the Token field alone.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Общие вспомогательные функции
/// </summary>
internal sealed class PacketCodec
{
  #region Статические конструкторы и методы

  /// <summary>
  /// Получить массив байт из строки
  /// </summary>
  /// <param name="s">Строка</param>
  /// <param name="count">Длина слова</param>
  /// <returns>Массив байт</returns>
  internal static byte[] StringToBytes(string s, int count)
  {
    // The new array is zero-filled, so positions past the string stay zero; for "Echo" with count
    // 5 the result is 0x45 0x63 0x68 0x6F 0x00.
    byte[] buff = new byte[count];
    // Longer strings are cut at count bytes, and when the string fills all count bytes no zero
    // terminator remains.
    for (int i = 0; i < s.Length && i < count; i++)
      buff[i] = s[i] > 255 ? (byte)'?' : Convert.ToByte(s[i]);
    return buff;
  }

  /// <summary>
  /// Получить строку из массива байт
  /// </summary>
  /// <param name="array">Массив байт</param>
  /// <returns>Строка</returns>
  internal static string BytesToString(byte[] array)
  {
    // 80 is only the starting capacity; the builder grows for longer fields.
    StringBuilder retVal = new StringBuilder(80);
    for (int index = 0; index < array.Length; index++)
    {
      byte sym = array[index];
      // A zero byte ends the text, so padding left by StringToBytes is dropped; without a zero the
      // whole array is read.
      if (sym == 0) break;
      // Each byte becomes the character with the same code (0 to 255), which undoes StringToBytes
      // for those characters.
      retVal.Append(Convert.ToChar(sym));
    }
    return retVal.ToString();
  }

  /// <summary>
  /// Преобразовать структуру в байты
  /// </summary>
  /// <param name="response">Структура</param>
  /// <returns>Массив байт</returns>
  internal static byte[] MarshalResponse(ResponsePacket response)
  {
    // All fields are byte arrays, so the size is the sum of their SizeConst values:
    // 50+50+400+5×250+20 = 1770 bytes.
    int size = Marshal.SizeOf(typeof(ResponsePacket));
    IntPtr buff = Marshal.AllocHGlobal(size);
    byte[] retVal = new byte[size];
    // Passing false skips freeing old contents, since the block was just allocated and holds no
    // earlier structure.
    Marshal.StructureToPtr(response, buff, false);
    Marshal.Copy(buff, retVal, 0, size);
    // The unmanaged block is released once its bytes are copied into the managed array that is
    // returned.
    Marshal.FreeHGlobal(buff);
    return retVal;
  }

  /// <summary>
  /// Преобразовать структуру в байты
  /// </summary>
  /// <param name="request">Структура</param>
  /// <returns>Массив байт</returns>
  internal static byte[] MarshalRequest(CommandPacket request)
  {
    // 100+50+4×30+5×250+20 = 1540 bytes for a request.
    int size = Marshal.SizeOf(typeof(CommandPacket));
    IntPtr buff = Marshal.AllocHGlobal(size);
    byte[] retVal = new byte[size];
    Marshal.StructureToPtr(request, buff, false);
    Marshal.Copy(buff, retVal, 0, size);
    Marshal.FreeHGlobal(buff);
    return retVal;
  }

  /// <summary>
  /// Подсчет контрольной суммы
  /// </summary>
  /// <param name="data">Запрос</param>
  /// <returns>КС</returns>
  internal static Int64 ComputeChecksum(CommandPacket data)
  {
    // Only Token contributes; for 50 zero bytes the result is 50×15 = 750.
    Int64 retVal = 0;
    byte[] arr = data.Token;
    for (int i = 0; i < arr.Length; i++)
    {
      byte sym = arr[i];
      // Every byte adds 15 on top of its value, so zero bytes still count; the largest possible
      // sum, 50×270 = 13500, fits easily in Int64.
      retVal += sym + 15;
    }
    return retVal;
  }

  #endregion

  /// <summary>
  /// Each constant's value equals its name.
  /// </summary>
  internal class CommandNames
  {
    internal const string GetVersion = "GetVersion";
    internal const string Echo = "Echo";
    internal const string SendFile = "SendFile";
    internal const string ReceiveFile = "ReceiveFile";
    internal const string DeleteFile = "DeleteFile";
    internal const string RenameFile = "RenameFile";
    internal const string MoveFile = "MoveFile";
    internal const string CheckFile = "CheckFile";
    internal const string GetFileInfo = "GetFileInfo";
    internal const string GetFileList = "GetFileList";
    internal const string DeleteFiles = "DeleteFiles";
    internal const string CreateDirectory = "CreateDirectory";
    internal const string CheckDirectory = "CheckDirectory";
    internal const string GetDirectoryList = "GetDirectoryList";
    internal const string CheckDirectoryStructure = "CheckDirectoryStructure";
    internal const string GetFileVersion = "GetFileVersion";
    internal const string CreateEvent = "CreateEvent";
  }

  /// <summary>
  /// Результаты выполнения запроса
  /// </summary>
  internal class ResultStatus
  {
    internal const string Ok = "Ok";
    internal const string Error = "Error";
  }

  /// <summary>
  /// Сообщения об ошибках
  /// </summary>
  internal class ErrorMessages
  {
    /// <summary>
    /// Each template has one {0} slot for a path, file name, command or statement.
    /// </summary>
    internal const string PathNotFound = "Path [{0}] not found.";
    internal const string FileNotSaved = "File [{0}] not saved.";
    internal const string FileNotDeleted = "File [{0}] not deleted.";
    internal const string FileNotRenamed = "File [{0}] not renamed.";
    internal const string FileNotLoaded = "File [{0}] not loaded.";
    internal const string FileNotChecked = "File [{0}] not checked.";
    internal const string UnknownCommand = "Unknown command [{0}].";
    internal const string FileNotExists = "File [{0}] not exists.";
    internal const string PathNotExists = "Path [{0}] not exists.";
    internal const string DirectoryNotCreated = "Directory [{0}] not created.";
    internal const string SqlError = "SQL error. Statement: [{0}].";
  }

  /// <summary>
  /// Запрос
  /// </summary>
  internal struct CommandPacket
  {
    /// <summary>
    /// Field order fixes byte offsets in the marshalled request: Body occupies bytes 0 to 99 and
    /// Token bytes 100 to 149.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    internal byte[] Body;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
    internal byte[] Token;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    internal byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    internal byte[] Owner;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    internal byte[] Group;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    internal byte[] Mode;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Source;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Destination;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Directory;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Pattern;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Comment;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    internal byte[] Checksum;
  }

  /// <summary>
  /// Ответ
  /// </summary>
  internal struct ResponsePacket
  {
    /// <summary>
    /// Login occupies bytes 0 to 49 of the marshalled response and Password bytes 50 to 99.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
    internal byte[] Login;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
    internal byte[] Password;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]
    internal byte[] Content;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] FileName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] NewName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] TargetDirectory;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Filter;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
    internal byte[] Extra;

    /// <summary>
    /// Checksum is the last 20 bytes, from offset 1750.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    internal byte[] Checksum;
  }
}
