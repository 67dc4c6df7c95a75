/*
 * Static helpers wrap Unity's JsonUtility: DecodeJson turns JSON text into an object of the
 * requested type, EncodeJson serializes an object to JSON and returns its UTF-8 bytes, and
 * EncodeString only UTF-8 encodes text that is already built.
 */
using UnityEngine; 
using UnityEngine.SceneManagement; 
using System; 
using System.Net.Security; 
using System.Net.Sockets; 
using System.Text;
 
public class AsteriskCode : MonoBehaviour { 
	public static bool IsRedirect = false; 
	 
	public static object DecodeJson( string contents, Type type ) { 
		return JsonUtility.FromJson( contents, type );
	}
	 
	public static T DecodeJson<T>( string contents ) {
		return JsonUtility.FromJson<T>( contents ); 
	} 
 
	public static byte[] EncodeJson( object obj ) { 
		string jsonText = JsonUtility.ToJson( obj );
		return Encoding.UTF8.GetBytes( jsonText );
	} 
 
	public static byte[] EncodeString( string jsontext ) { 
		return Encoding.UTF8.GetBytes( jsontext );
	} 
} 
