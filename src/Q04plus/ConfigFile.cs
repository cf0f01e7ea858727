/*
 * Reads a whole file into memory and parses it with JsonConvert.DeserializeObject without a target
 * type. On a parse error it shows a message box and returns null. Errors opening or reading the
 * file are not caught here and reach the caller.
 */
using System;

using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus
{
  public static class ConfigFile
  {
    public static object ReadJsonFile( string filepath )
    {
      string strFileContents = null;
      using ( StreamReader reader = new StreamReader( filepath ) )
      {
        strFileContents = reader.ReadToEnd();
      }

      object jsonObject = null;
      try
      {
        // With no target type, an object, array or value in the JSON comes back as the matching
        // Json.NET token type.
        jsonObject = JsonConvert.DeserializeObject( strFileContents );
      }
      catch (Exception e)
      {
        string msgBoxText = string.Format( "An error occurred while reading {0}.\nThe configuration hasn't been loaded.\nThe error is:\n{1}\n", filepath, e.Message );
        System.Windows.Forms.MessageBox.Show( msgBoxText, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
      }

      return jsonObject;
    }

  }
}
