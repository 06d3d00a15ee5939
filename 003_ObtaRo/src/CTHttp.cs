using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using System.Threading;
using System.Xml;

namespace ObtaRo
{
/*
 *  Class for posting the Activation data via HTTP and getting the computed Licence Key
 */
	public class CTHttp
	{
		/// <summary>
		/// All request state is static, so two PostForm calls running at once share the event and
		/// these fields and can overwrite each other's results.
		/// </summary>
		private static ManualResetEvent _allDone = new ManualResetEvent(false);
		private static string _strErrExceptionMsg;
		private static string _strPostData;
		private static string _strPostResponse;
		private static string _strErrCode;
		private static string _strLicenceKey1;
		private static string _strLicenceKey2;
		private static string _strLicenceKey3;
		private static string _strLicenceKey4;
		private static string _strLicenceKey5;

        
/*
 *  structure to hold the Activation Data.
 */
		public struct PelriZoData
		{
            public String strEmailAddress;
            public String strActivationKey;
            public String strProductID;
            public String strProtectionID1;
			public String strProtectionID2;
            public String strLicenceID1;
			public String strLicenceID2;
			public String strLicenceID3;
            public String strLicenceID4;
            public String strLicenceID5;
        }

/*
 *  structure to hold the Activation Response data.
 */
		public struct PelriZoResponse
		{
            public String strLicenceKey1;
            public String strLicenceKey2;
            public String strLicenceKey3;
            public String strLicenceKey4;
			public String strLicenceKey5;
        }

/*
 *  Post the Activation Data in the "strPostData" Parameter via an HTTP POST
 *  to the URI "strUri".
 *  If this is successful the result is a LicenceKey string in the stActivationResponse parameter,
 *  the full raw POST response in the strRawResponse parameter,
 *  and the function's return code indicates success or error.
 *  If this is unsuccessful the function returns an error code, and the exception or error description is
 *  returned in the strErrExceptionMsg parameter
 */
		public int PostForm(String strUri, PelriZoData stActivationData,
			ref PelriZoResponse stActivationResponseRef, out String strRawResponse, out String strErrExceptionMsg)
		{
            //  set "already done" event to false
			strRawResponse = "";
			strErrExceptionMsg = "";
			// The event must be cleared before the request starts, or a Set left over from an
			// earlier call would let WaitOne return at once.
			_allDone.Reset();
			int intRetVal = 0;

			// These are cleared on every call so a key or error code from an earlier activation is
			// never reported for this one.
			_strErrExceptionMsg = "";									//  initialise the response parameters to empty strings
																		//      will be set in the response
			_strPostResponse = "";

			_strErrCode = "";
			_strLicenceKey1 = "";
			_strLicenceKey2 = "";
			_strLicenceKey3 = "";
			_strLicenceKey4 = "";
			_strLicenceKey5 = "";

            //  Compute the post data
			String fmt = "email={0}&atv={1}&pdt={2}&prt1={3}&prt2={4}&lic1={5}&lic2={6}&lic3={7}&lic4={8}&lic5={9}";
			// The values are URL-encoded, so a value holding '&', '=' or '+' stays inside its own
			// form field.
			_strPostData = String.Format(fmt, 
                WebUtility.UrlEncode(stActivationData.strEmailAddress),
                WebUtility.UrlEncode(stActivationData.strActivationKey),
				WebUtility.UrlEncode(stActivationData.strProductID),
				WebUtility.UrlEncode(stActivationData.strProtectionID1),
                WebUtility.UrlEncode(stActivationData.strProtectionID2),
				WebUtility.UrlEncode(stActivationData.strLicenceID1),
				WebUtility.UrlEncode(stActivationData.strLicenceID2),
                WebUtility.UrlEncode(stActivationData.strLicenceID3),
                WebUtility.UrlEncode(stActivationData.strLicenceID4),
                WebUtility.UrlEncode(stActivationData.strLicenceID5));
			
			HttpWebRequest request;
			try
			{
				request = (HttpWebRequest)WebRequest.Create(strUri);    //  create the HTTP request
			}
			catch (Exception e)
			{
				String strMsg = e.ToString();
				intRetVal = -5;
				_strErrExceptionMsg = strMsg;
				strErrExceptionMsg = strMsg;
				return intRetVal;
			}

            //  Set the parameters of the request
            request.UserAgent = "Northwind Activation Client App";
			request.ContentType = "application/x-www-form-urlencoded";
			request.Method = "POST";

			request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), request);    //  Start the HTTP POST

			// The wait is capped at 10000 ms. On timeout the shared fields may still hold their
			// initial empty strings, giving -1, while a late callback can still write them during
			// or after the reads below.
			_allDone.WaitOne(10000);                                                                //  Wait for the callbacks to complete

			strRawResponse = _strPostResponse;
			// An empty code means no complete err element was parsed. That covers a timeout, a
			// response without err, and an err element with no text.
			if (_strErrCode.Equals(""))													//  the err element is not in the response
				intRetVal = -1;															//      so use a standard error code of -1
			else
			{
				try
				{
					// The err text is parsed as base 10, so "0" gives 0 and "-7" gives -7. Text
					// that is not a number gives -4.
					intRetVal = Convert.ToInt32(_strErrCode, 10);
				}
				catch (FormatException fe)												//  should NEVER happen if the server is operating correctly
				{
					String strMsg = fe.ToString();
					intRetVal = -4;
					_strErrExceptionMsg = strMsg;
				}
				catch (OverflowException oe)											//  should NEVER happen if the server is operating correctly
				{
					String strMsg = oe.ToString();
					intRetVal = -4;
					_strErrExceptionMsg = strMsg;
				}
				catch (Exception ee)													//  should NEVER happen!!!
				{
					String strMsg = ee.ToString();
					intRetVal = -4;
					_strErrExceptionMsg = strMsg;
				}
			}
			// Read after the parse, so the message stored for a -4 result is returned too.
			strErrExceptionMsg = _strErrExceptionMsg;
			//  write out Activation Response parameters
			stActivationResponseRef.strLicenceKey1 = _strLicenceKey1;
			stActivationResponseRef.strLicenceKey2 = _strLicenceKey2;
			stActivationResponseRef.strLicenceKey3 = _strLicenceKey3;
			stActivationResponseRef.strLicenceKey4 = _strLicenceKey4;
			stActivationResponseRef.strLicenceKey5 = _strLicenceKey5;
			return intRetVal;
		}

/*
 *  Called back when a response for HTTP Get Response Stream is received.
 *  if this is success the Post Data is written into the stream, and the BeginGetResponse callback is set,
 *  if an error occurs then an error status is written into the response string variables.
 */
		private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
		{
			HttpWebRequest request = (HttpWebRequest) asynchronousResult.AsyncState;
		
			try 
			{			
				//  End the stream request operation
				Stream postStream = request.EndGetRequestStream(asynchronousResult);

				// The form string is taken from the static field filled by PostForm before the
				// request began.

				//  Convert the string data into byte between codings
				byte[] byteArray = Encoding.UTF8.GetBytes(_strPostData);

				//  Write to the request stream and close it
				postStream.Write(byteArray, 0, byteArray.Length);
				postStream.Close();

				// The response is read only after the request stream has been written and closed,
				// because the body must be complete before the server replies.
				request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
			}
			catch (Exception e)
			{
				String strMsg = e.ToString();
				// Setting a code here keeps PostForm from returning -1, and setting _allDone ends its
				// wait at once.
				_strErrCode = "-2";                         //  error code -2 for exceptions in HTTP processing
				_strErrExceptionMsg = strMsg;
				_allDone.Set();
			}
		}

/*
 *  Called back when a response for HTTP Response is received.
 *  If this is success the response String is read from the stream and parsed checking for the LicenceKeys,
 *  and the response string is written to the response variable.
 *  If an error occurs then an error status is written into the response string variables.
 */
		private static void GetResponseCallback(IAsyncResult asynchronousResult) 
		{
			HttpWebRequest request = (HttpWebRequest) asynchronousResult.AsyncState;
        
			//  End the Get Response request.
			try
			{
				HttpWebResponse response = (HttpWebResponse) request.EndGetResponse(asynchronousResult);

				Stream streamResponse = response.GetResponseStream();
				StreamReader streamRead = new StreamReader(streamResponse);
				
				String strResponse = streamRead.ReadToEnd();
				_strPostResponse = strResponse;

                String strResponseElem = "";
                String strLicenceNum = "";
				String strText = "";
				String strEndResponseElem = "";

				XmlTextReader xmlReader = null;
				try
				{
					xmlReader = new XmlTextReader(new StringReader(_strPostResponse));       //  load the XML reader from the response String
					if (xmlReader != null)
					{
						//  Set XmlTextReader whitespace handling properties
						xmlReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
						// With a null resolver, external references in the response are never
						// fetched.
						xmlReader.XmlResolver = null;

						while(xmlReader.Read())
						{
							switch (xmlReader.NodeType)
							{
								case XmlNodeType.Element:
									Console.Write("<" + xmlReader.Name);
									Console.WriteLine(">");
									// Each new element clears the last text and end name, so a
									// text value is only matched to the element that most recently
									// opened.
									strResponseElem = xmlReader.Name;
									strText = "";
									strEndResponseElem = "";
									break;
								case XmlNodeType.Text:
									Console.WriteLine(xmlReader.Value);
									strText = xmlReader.Value;
									break;
								case XmlNodeType.EndElement:
									Console.Write("</" + xmlReader.Name);
									Console.WriteLine(">");
									strEndResponseElem = xmlReader.Name;
									break;
								case XmlNodeType.Attribute:
									break;
							}
                            // The id attribute is read while the reader is positioned on the lkey
                            // start tag, because attributes are not available once the reader has
                            // moved on.
                            if (xmlReader.NodeType.Equals(XmlNodeType.Element) && strResponseElem.Equals("lkey"))
                            {
                                strLicenceNum = "";
                                if (xmlReader.HasAttributes)
                                {
                                    strLicenceNum = xmlReader.GetAttribute("id");
                                }
                            }
                            // The value is stored only when the end tag matches the open element.
                            // For example, <lkey id="2">ABC</lkey> stores ABC in key 2. An id
                            // outside 1 to 5 is ignored.
                            if (strResponseElem.Equals("err") && strEndResponseElem.Equals("err"))          //  save the values of the err
                                                                                                            //      and lkey elements in the response
                                _strErrCode = strText;
                            else if (strResponseElem.Equals("lkey") && strEndResponseElem.Equals("lkey"))
                            {
                                if (strLicenceNum.Equals("1"))
				                    _strLicenceKey1 = strText;
                                else if (strLicenceNum.Equals("2"))
                                    _strLicenceKey2 = strText;
                                else if (strLicenceNum.Equals("3"))
                                    _strLicenceKey3 = strText;
                                else if (strLicenceNum.Equals("4"))
                                    _strLicenceKey4 = strText;
                                else if (strLicenceNum.Equals("5"))
                                    _strLicenceKey5 = strText;
                            }
						}
					}
				}
				catch (Exception e)
				{
					String strMsg = e.ToString();
					// A parse error leaves any keys read before the fault in place but replaces
					// the code with -3, even if err had already been parsed.
					_strErrCode = "-3";                                                 //  error code -3 for XML parsing exceptions in HTTP processing
					_strErrExceptionMsg = strMsg;
				}
				finally
				{
					if (xmlReader != null)
						xmlReader.Close();
				}

				// Close the stream and response
				streamResponse.Close();
				streamRead.Close();
				response.Close();

			}
			catch (Exception e)
			{
				String strMsg = e.ToString();
                _strErrExceptionMsg = strMsg;
                // This catch also covers a failure that EndGetResponse reports as an exception.
                // The -2 code replaces any earlier value.
                _strErrCode = "-2";                         //  error code -2 for exceptions in HTTP processing
			}
			// Set runs on both the success path and the error path here, so PostForm stops waiting
			// as soon as a response attempt finishes.
			_allDone.Set();                                 //  Indicate that the Request/ Response cycle has completed
		}


	}
}
