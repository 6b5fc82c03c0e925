/*
 * Adds, removes and queries URL reservations in the Windows HTTP Server API through P/Invoke into
 * httpapi.dll. Each operation runs between HttpInitialize and HttpTerminate in configuration mode.
 * Add and remove share one path: it first deletes any entry for the prefix and then, when adding,
 * sets a new entry whose SDDL grants the account generic execute. Query looks up the exact prefix
 * and returns its stored SDDL. Add and remove turn failures into exceptions carrying the system
 * message, while query returns the raw code as HttpReservationError.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Alrora.Share
{
  [SuppressMessage("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMoreThanCase")]
  public class HttpReservation
  {
    /// <summary>
    /// Flag that opens the HTTP API for configuration calls. It is passed to both HttpInitialize
    /// and HttpTerminate.
    /// </summary>
    private const int HTTP_INITIALIZE_CONFIG = 0x00000002;
    const int HTTP_ADD_URL_FLAG_REGISTER_HTTP3 = 2;

    /// <summary>
    /// When OutputBufferSize is too small, ReturnLength receives the byte count needed.
    /// QueryServiceConfiguration relies on this for its second call.
    /// </summary>
    [DllImport("httpapi.dll", SetLastError = true)]
    private static extern int HttpQueryServiceConfiguration(
        IntPtr ServiceHandle, HTTP_SERVICE_CONFIG_ID ConfigId, IntPtr InputBufferPointer,
        int InputBufferSize, IntPtr OutputBufferPointer, int OutputBufferSize,
        [Optional] out int ReturnLength, IntPtr Overlapped);
    [DllImport("httpapi.dll", ExactSpelling = true)]
    static extern int HttpSetServiceConfiguration(
        IntPtr ServiceIntPtr, int ConfigId, [In] ref HTTP_SERVICE_CONFIG_SSL_SET pInputConfigInfo,
        int InputConfigInfoLength, IntPtr pOverlapped);
    [DllImport("httpapi.dll", ExactSpelling = true)]
    static extern int HttpDeleteServiceConfiguration(
        IntPtr ServiceIntPtr, int ConfigId, [In] ref HTTP_SERVICE_CONFIG_SSL_SET pInputConfigInfo,
        int InputConfigInfoLength, IntPtr pOverlapped);

    /// <summary>
    /// Two sequential shorts, laid out to match the native major and minor version pair.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct HTTP_VERSION
    {
      private readonly short _majorVersion;
      private readonly short _minorVersion;

      public HTTP_VERSION(short majorVersion, short minorVersion)
      {
        _majorVersion = majorVersion;
        _minorVersion = minorVersion;
      }
    }

    [DllImport("httpapi.dll", CharSet = CharSet.Unicode)]
    private static extern int HttpInitialize(HTTP_VERSION httpVersion, int flags, IntPtr pReserved);

    [DllImport("httpapi.dll")]
    static extern int HttpTerminate(int dwFlags, IntPtr pReserved);

    public static void AddReservation(string urlPrefix, string accountName)
    {
      AddOrRemoveReservation(urlPrefix, accountName, false);
    }

    public static void RemoveReservation(string urlPrefix, string accountName)
    {
      AddOrRemoveReservation(urlPrefix, accountName, true);
    }

    public enum HTTP_SERVICE_CONFIG_QUERY_TYPE
    {
      HttpServiceConfigQueryExact,
      HttpServiceConfigQueryNext,
      HttpServiceConfigQueryMax
    } // HTTP_SERVICE_CONFIG_QUERY_TYPE;

    [StructLayout(LayoutKind.Sequential)]
    struct HTTP_SERVICE_CONFIG_URLACL_SET
    {
      [MarshalAs(UnmanagedType.LPWStr)]
      public string KeyDesc;
    } // HTTP_SERVICE_CONFIG_URLACL_SET;
    [StructLayout(LayoutKind.Sequential)]
    struct HTTP_SERVICE_CONFIG_URLACL_PARAM
    {
      [MarshalAs(UnmanagedType.LPWStr)]
      public string pStringSecurityDescriptor;
    } // HTTP_SERVICE_CONFIG_URLACL_PARAM;

    /// <summary>
    /// A key string followed by a parameter string. It is the input to set and delete, and also the
    /// layout used to read the query output.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct HTTP_SERVICE_CONFIG_SSL_SET
    {
      public HTTP_SERVICE_CONFIG_URLACL_SET KeyDesc;
      public HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
    } // HTTP_SERVICE_CONFIG_SSL_SET;

    [StructLayout(LayoutKind.Sequential)]               
    struct HTTP_SERVICE_CONFIG_URLACL_QUERY
    {
      public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
      public HTTP_SERVICE_CONFIG_URLACL_SET KeyDesc;
      public uint Token;
    } // HTTP_SERVICE_CONFIG_URLACL_QUERY;

    /// <summary>
    /// Only HttpServiceConfigUrlAclInfo is passed to the API, and its position makes its value 2.
    /// </summary>
    enum HTTP_SERVICE_CONFIG_ID
    {
      HttpServiceConfigIPListenList,
      HttpServiceConfigSSLCertInfo,
      HttpServiceConfigUrlAclInfo,
      HttpServiceConfigMax
    }; //HTTP_SERVICE_CONFIG_ID;

    /// <summary>
    /// sddl is non-null only when the lookup returns NO_ERROR; on any other result it stays null.
    /// </summary>
    public static HttpReservationError QueryService(string url, out string sddl)
    {
      HTTP_SERVICE_CONFIG_SSL_SET configSet;
      sddl = null;
      var result = QueryServiceConfiguration(url, out configSet);
      if (result == HttpReservationError.NO_ERROR)
      {
        sddl = configSet.ParamDesc.pStringSecurityDescriptor;
      }
      return result;
    }

    private static HttpReservationError QueryServiceConfiguration(string urlPrefix, out HTTP_SERVICE_CONFIG_SSL_SET configSet)
    {
      const int HTTP_OVERLAP_NONE = 0;
      int inputLen = 0;
      int result = 1;
      // The minor version comes from HTTP_OVERLAP_NONE, which is 0, so this requests API version
      // 1.0.
      var queryVersion = new HTTP_VERSION(1, HTTP_OVERLAP_NONE);
      int queryFlags = HTTP_INITIALIZE_CONFIG;
      configSet = new HTTP_SERVICE_CONFIG_SSL_SET();

      result = HttpInitialize(queryVersion, queryFlags, IntPtr.Zero);
      if (result == 0)
      {
        var inputConfigInfoSet = new HTTP_SERVICE_CONFIG_URLACL_SET();
        inputConfigInfoSet.KeyDesc = urlPrefix;
        var inputConfigInfoQuery = new HTTP_SERVICE_CONFIG_URLACL_QUERY
          {
            QueryDesc = HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact,
            KeyDesc = inputConfigInfoSet,
            Token = 0
          };

        IntPtr pInputConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_QUERY)));
        Marshal.StructureToPtr(inputConfigInfoQuery, pInputConfigInfo, false);


        inputLen = Marshal.SizeOf(inputConfigInfoQuery);

        // Call HttpQueryServiceConfiguration with a small buffer to test for failure.
        var pOutputConfigInfo = Marshal.AllocCoTaskMem(0);
        // Starting with a zero-length buffer makes the first call report the size it needs through
        // outputInfoLen.
        int outputInfoLen = 0;

        result = HttpQueryServiceConfiguration(
            IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
            pInputConfigInfo, inputLen,
            pOutputConfigInfo, outputInfoLen, out outputInfoLen, IntPtr.Zero);


        // Allocate a bigger buffer if necessary. 
        if ((int)HttpReservationError.ERROR_INSUFFICIENT_BUFFER == result)
        {
          Marshal.FreeCoTaskMem(pOutputConfigInfo);
          // Retries with a buffer of exactly the reported length. The result of this second call
          // decides success.
          pOutputConfigInfo = Marshal.AllocCoTaskMem(Convert.ToInt32(outputInfoLen));
          result = HttpQueryServiceConfiguration(
              IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
              pInputConfigInfo, inputLen,
              pOutputConfigInfo, outputInfoLen, out outputInfoLen, IntPtr.Zero);
        }

        if (result == 0)
        {
          // The output buffer holds the URL key followed by the security descriptor string, which
          // QueryService reads.
          configSet = (HTTP_SERVICE_CONFIG_SSL_SET)Marshal.PtrToStructure(pOutputConfigInfo, typeof(HTTP_SERVICE_CONFIG_SSL_SET));
        }
        HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
      }
      else
        configSet = new HTTP_SERVICE_CONFIG_SSL_SET();

      // Any native code is cast as is, so values with no name in HttpReservationError still pass
      // through.
      return (HttpReservationError)result;
    }

    private static void AddOrRemoveReservation(string urlPrefix, string accountName, bool remove)
    {
      HTTP_SERVICE_CONFIG_SSL_SET InputConfigInfo = new HTTP_SERVICE_CONFIG_SSL_SET();
      // GetSid returns a full SDDL string, not a bare SID, and throws if the account cannot be
      // translated.
      var sid = GetSid(accountName);

      InputConfigInfo.ParamDesc.pStringSecurityDescriptor = sid;
      InputConfigInfo.KeyDesc.KeyDesc = urlPrefix;
      HTTP_VERSION Version = new HTTP_VERSION(1, 0);
      var result = HttpInitialize(Version, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
      if (result != 0)
      {
        throw GenerateException("Could not initialize http for adding URL", result);
      }

      try
      {
        // Runs for add as well as remove. When adding, its result is ignored, so an existing
        // reservation for the prefix is replaced and a missing one is not an error.
        int retVal = HttpDeleteServiceConfiguration(IntPtr.Zero, (int)HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, ref InputConfigInfo, Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)), IntPtr.Zero);
        if (remove)
        {
          if (retVal != 0)
          {
            throw GenerateException("Could not remove URL", retVal);
          }
          // Returning here still runs the finally block, which terminates the API.
          return;
        }

        retVal = HttpSetServiceConfiguration(IntPtr.Zero, (int)HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, ref InputConfigInfo, Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)), IntPtr.Zero);
        if (retVal != 0)
        {
          throw GenerateException("Could not add URL", retVal);
        }
      }
      finally
      {
        // A terminate failure throws from finally, and that exception replaces any exception
        // already raised in the try block.
        int retVal = HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
        if (retVal != 0)
        {
          throw GenerateException("Could not terminate HTTP", retVal);  
        }
      }
    }

    private static Exception GenerateException(string message, int result)
    {
      return new Exception(string.Format("{0}: {1}", message, GetErrorMessage(result)));
    }

    private static string GetSid(string user)
    {
      // A leading dot is replaced with the machine name, so .\svc becomes MACHINE\svc before
      // translation.
      if (user.StartsWith("."))
        user = Environment.MachineName + user.Substring(1);

      String sid = new NTAccount(user).Translate(typeof(SecurityIdentifier)).ToString();

      // A DACL with one allow entry that grants generic execute (GX) to the account's SID.
      return String.Format("D:(A;;GX;;;{0})", sid);
    }

    private static string GetErrorMessage(int errorCode)
    {
      var reservationError = MakeHRFromErrorCode(errorCode);
      var exception = Marshal.GetExceptionForHR(reservationError);
      return exception.Message;
    }

    /// <summary>
    /// Maps a Win32 error code to an HRESULT in the Win32 facility. For example, 122 becomes
    /// 0x8007007A, while zero and negative values pass through unchanged.
    /// </summary>
    private static int MakeHRFromErrorCode(int errorCode)
    {
      if (errorCode <= 0)
        return errorCode;
      return unchecked((int)(0x80070000 | (0xFFFF & (uint)errorCode)));
    }
  }
}
