/*
 * Keeps one lazily created shared instance that loads a banned-word list from streaming assets and
 * checks or masks text against it. LoadBanWordData is a coroutine; until it finishes, banWords is
 * null, so checks report no match and masking returns an empty string.
 */
using UnityEngine;
using System.Collections;

namespace data {
	
	public class StreamingData
	{
		public string[] banWords;

		public StreamingData()
		{
			
		}
		
		private static StreamingData instance = null;
		
		public static StreamingData GetInstance ()
		{
			if(instance == null) {
				instance = new StreamingData();
			}
			return instance;
		}
		
		public IEnumerator LoadBanWordData() {
			string fileName = string.Empty;
			if (!GameDefines.ISForShenHe) {
					fileName = "banwords.txt";
				} else {
					fileName = "banwordstishen.txt";
				}
			
			
			WWW www;
			if (Application.platform == RuntimePlatform.Android) {
				www = new WWW(Application.streamingAssetsPath + "/" + fileName);
			} else {
				www = new WWW("file:///" + Application.streamingAssetsPath + "/" + fileName);
			}
			
			yield return www;
			if(!www.Equals(string.Empty) && !www.Equals(null))
			{
				Debug.Log (www.text);
				// Entries are separated by the ideographic comma, not by line breaks.
				banWords = www.text.Split ('、');
			}
			
		}
		
		public void ReplaceBanWord(string oldWord,out string newWord)
		{
			newWord = string.Empty;
			if(banWords == null)
				return;
			foreach(string banWord in banWords)
			{
				if(string.IsNullOrEmpty(banWord.Trim()))
					continue;
				if(oldWord.Contains(banWord))
				{
					int length = banWord.ToCharArray().Length;
					string temp = string.Empty;
					for(int i=0;i<length;i++)
					{
						temp += "*";
					}
					// Each match is masked with one asterisk per character, on top of earlier
					// replacements; e.g. banned "ab" in "xaby" gives "x**y". If nothing matches,
					// newWord stays empty rather than the input.
					newWord = (string.IsNullOrEmpty(newWord) ? oldWord : newWord).Replace(banWord,temp);
				}
			}
		}
		
		public bool CheckIfHaveBanWord(string str)
		{
			if(banWords == null)
				return false;
			foreach(string banWord in banWords)
			{
				if(string.IsNullOrEmpty(banWord.Trim()))
					continue;
				if(str.Contains(banWord))
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
