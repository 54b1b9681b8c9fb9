using System.IO;
using UnityEngine;

namespace PirateKings.Web_Service
{
	/// <summary>
	/// Provides the ability to get mock responses for web requests, based on a file
	/// with the name and directory structure corresponding to the server call being made.
	/// </summary>
	public static class MockReponseHelper
	{
		private const string MOCK_DATA_PATH = "/Editor/MockServerData";

		/// <summary>
		/// Gets the mock response from a file based on a URL.
		/// </summary>
		/// <returns>The mock response, an empty string if no response data could be found.</returns>
		/// <param name="url">URL to be used to format the path for the file.</param>
		public static string GetMockResponse(string url)
		{
			var mockResponse = string.Empty;

			var filePath = GetResponseFilePath(url);

			if (File.Exists(filePath))
			{
				mockResponse = File.ReadAllText(filePath);
			}

			return mockResponse;
		}

		/// <summary>
		/// Gets the response file path.
		/// </summary>
		/// <returns>The response file path.  Exists or not.</returns>
		/// <param name="url">Address of the server request.</param>
		private static string GetResponseFilePath(string url)
		{
			var stringIndex = url.IndexOf ("/v3.", System.StringComparison.InvariantCultureIgnoreCase);
			var startIndex = url.IndexOf ("/?", System.StringComparison.InvariantCultureIgnoreCase);
			var requestEndpoint = url.Substring(stringIndex, (startIndex - stringIndex));
			var filePath = Application.dataPath + MOCK_DATA_PATH + requestEndpoint + ".json";

			return filePath;
		}

		/// <summary>
		/// Gets a value indicating whether the specified URL to check.
		/// </summary>
		/// <returns><c>true</c> if file data exists for the url; otherwise, <c>false</c>.</returns>
		/// <param name="url">URL to check.</param>
		public static bool CanMockResponse(string url)
		{
			var response = GetMockResponse(url);

			return string.IsNullOrEmpty(response) == false;
		}
	}
}
