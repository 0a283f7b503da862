/*
 * Builds a questionnaire from embedded JSON and picks one result entry from the accumulated
 * answers. TribeTestJSON parses the text once, and TribeTestModel's constructor turns it into
 * Question, Score and TribeTestResult objects. Each Answer call adds that question's yes or no
 * scores to a running total per score position. Result then maps the position with the highest
 * total to an entry of Results.
 */
using System;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// Holds the question and result data as one JSON text, parsed on first use.
	/// </summary>
	public static class TribeTestJSON
	{
		/// <summary>
		/// The "results" array supplies the result entries in order. Each "questions" entry has a
		/// text "q" and a "score" array of yes/no pairs. One pair per score position.
		/// </summary>
		private const string DATA = "\n{\n\t\t\t\"results\":[\n\t\t\t\t{\"cardId\":\"g714\", \"name\":\"ザフキエル\",\"tribe\":\"god\", \"desc\": \"ゆるぎない自分と確実性\", \"title\": \"「神々の祝福」\"},\n\t\t\t\t{\"cardId\":\"g712\", \"name\":\"ドライアド\",\"tribe\":\"god\", \"desc\": \"どんなときも周りを癒す\", \"title\": \"「神々の祝福」」\"},\n\t\t\t\t{\"cardId\":\"g713\", \"name\":\"メーティス\",\"tribe\":\"god\", \"desc\": \"的確に状況を判断する\", \"title\": \"「神々の祝福」\"},\n\t\t\t\t\n\t\t\t\t{\"cardId\":\"e717\", \"name\":\"アルカード\",\"tribe\":\"demon\", \"desc\": \"全てをこの手に！\", \"title\": \"「悪魔の微笑」\"},\n\t\t\t\t{\"cardId\":\"e715\", \"name\":\"サキュバス\",\"tribe\":\"demon\", \"desc\": \"溢れる魅力で周囲を幻惑\", \"title\": \"「悪魔の微笑」\"},\n\t\t\t\t{\"cardId\":\"e716\", \"name\":\"リッチ\",\"tribe\":\"demon\", \"desc\": \"圧倒的な存在感\", \"title\": \"「悪魔の微笑」\"},\n\t\t\t\t\n\t\t\t\t{\"cardId\":\"d716\", \"name\":\"ランドタイラント\",\"tribe\":\"dragon\", \"desc\": \"心優しい力自慢！\", \"title\": \"「龍神の雄叫」\"},\n\t\t\t\t{\"cardId\":\"d718\", \"name\":\"竜戦士・牙刀\",\"tribe\":\"dragon\", \"desc\": \"自分の力は皆のために！\", \"title\": \"「龍神の雄叫」\"},\n\t\t\t\t{\"cardId\":\"d717\", \"name\":\"ファイアドレイク\",\"tribe\":\"dragon\", \"desc\": \"気持ちいい程、単純明快！\", \"title\": \"「龍神の雄叫」\"},\n\t\t\t],\n\"questions\": \n\t[\n\t\t{\n\t\t\t\"q\":\"善い行いをしても、いちいち人に知らせたりはしないほうだ\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":5, \"no\":-5},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-5, \"no\":5}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"どちらかというと直感で物事を判断するほうだ\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":5, \"no\":-5},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":-1, \"no\":1},\n\t\t\t{\"yes\":3, \"no\":-3},\n\t\t\t{\"yes\":-3, \"no\":3},\n\t\t\t{\"yes\":0, \"no\":0}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"年をとったら、年相応の恰好をしたいと思う\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":-2, \"no\":2},\n\t\t\t{\"yes\":1, \"no\":-1},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":5, \"no\":-5},\n\t\t\t{\"yes\":-7, \"no\":7},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-1, \"no\":1}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"頑固な人だと言われたことがある\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":1, \"no\":-1},\n\t\t\t{\"yes\":5, \"no\":-5},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"他人に興味があるほうだ\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":1, \"no\":-1},\n\t\t\t{\"yes\":1, \"no\":-1},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-2, \"no\":2},\n\t\t\t{\"yes\":3, \"no\":-3},\n\t\t\t{\"yes\":1, \"no\":-1}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"何かをする前に、その影響をよく検討するほうだ\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":5, \"no\":-5},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-2, \"no\":2},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"自分が正しいと判断すれば、周りと摩擦が生まれても譲らない\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":-3, \"no\":3},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":3, \"no\":-3},\n\t\t\t{\"yes\":1, \"no\":-1},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":1, \"no\":-1}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"世界を良くするためにという動機で行動できる\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":1, \"no\":-1},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":4, \"no\":-4},\n\t\t\t{\"yes\":3, \"no\":-3},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-3, \"no\":3},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":-5, \"no\":5}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"他人の不幸なニュースで泣いてしまうことがある\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":5, \"no\":-5},\n\t\t\t{\"yes\":-3, \"no\":3},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":-5, \"no\":5},\n\t\t\t{\"yes\":0, \"no\":0}\n\t\t\t]\n\t\t},\n\t\t{\n\t\t\t\"q\":\"他人の話を聞くよりも自分の話をしてしまいがちだ\",\n\t\t\t\"score\":[\n\t\t\t{\"yes\":-1, \"no\":1},\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":-2, \"no\":2},\n\t\t\t{\"yes\":-2, \"no\":2},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":0, \"no\":0},\n\t\t\t{\"yes\":2, \"no\":-2},\n\t\t\t{\"yes\":-2, \"no\":2},\n\t\t\t{\"yes\":2, \"no\":-2}\n\t\t\t]\n\t\t}\n\t]\n}";
		/// <summary>
		/// Cache for the parsed tree. It stays null until JSON is first read.
		/// </summary>
		private static JSONNode mNode;

		public static JSONNode JSON
		{
			get
			{
				// Parsing happens only when the cache is empty, so later reads return the same
				// node instead of reparsing DATA.
				if (mNode == null) {
					mNode = JSONNode.Parse (DATA);
				}

				return mNode;
			}
		}
	}

	/// <summary>
	/// One possible outcome of the test, built from one element of the "results" array.
	/// </summary>
	public class TribeTestResult : AppModel
	{
		public int Id { get; private set; }
		public Common.Tribe Tribe { get; private set; }
		public string Description { get; private set; }
		public string CardId { get; private set; }
		public string Name { get; private set; }
		public string Title { get; private set; }

		public TribeTestResult(int id, JSONNode node)
		{
			Id = id;
			// A missing or unrecognised "tribe" becomes UNKNOWN. That is logged as an error, but
			// the object is still built.
			Tribe = ParseEnum<Common.Tribe> (node, "tribe", Common.Tribe.UNKNOWN);

			if (Tribe == Common.Tribe.UNKNOWN) {
				Debug.LogError ("Tribe is invalid.");
			}

			Description = ParseJSONValue<string> (node, "desc");
			CardId = ParseJSONValue<string> (node, "cardId");
			Name = ParseJSONValue<string> (node, "name");
			// Only the title has an explicit fallback. An entry without "title" gets an empty
			// string.
			Title = ParseJSONValue<string> (node, "title", string.Empty);
		}
	}

	/// <summary>
	/// Points a single answer adds to one score position, depending on whether the answer was yes
	/// or no.
	/// </summary>
	public class Score : AppModel
	{
		public int Yes { get; private set; }
		public int No { get; private set; }

		public Score (JSONNode node)
		{
			Yes = ParseJSONValue<int> (node, "yes");
			No = ParseJSONValue<int> (node, "no");
		}

		public override string ToString()
		{
			return string.Format ("[Score: Yes={0}, No={1}]", Yes, No);
		}
	}

	public class Question : AppModel
	{
		public string Text { get; private set; }
		public System.Collections.Generic.List<Score> Scores { get; private set; }

		/// <summary>
		/// Scores keeps the order of the JSON "score" array. Answer relies on that order, because
		/// position i always adds to the same running total.
		/// </summary>
		public Question(JSONNode node)
		{
			Text = ParseJSONValue<string> (node, "q", string.Empty);
			Scores = new System.Collections.Generic.List<Score> ();
			JSONArray jsonArray = node ["score"].AsArray;

			foreach (JSONNode e in jsonArray) {
				Score s = new Score (e);
				Scores.Add (s);
			}
		}
	}

	/// <summary>
	/// Drives the test. Construction loads the data, Answer accumulates totals, CurrentNo, HasNext
	/// and Next track the caller's position, and Result reads the outcome.
	/// </summary>
	public class TribeTestModel : AppModel
	{
		/// <summary>
		/// 天使・悪魔・龍を 15-0 => 0-15 の順でソートするための順番
		/// </summary>
		private static readonly int[] HTML_TYPE_INDEXS =
		{
			6, 8, 7, // g
			1, 2, 0, // e
			4, 5, 3  // d
		};

		public System.Collections.Generic.List<TribeTestResult> Results { get; private set; }
		/// <summary>
		/// Answers in the order given. Their count selects which question the next Answer scores.
		/// </summary>
		System.Collections.Generic.List<Question> mQuestions;
		System.Collections.Generic.List<bool> mAnswers;
		/// <summary>
		/// Running total per score position. It grows on the first Answer to the length of that
		/// question's score array.
		/// </summary>
		System.Collections.Generic.List<int> mScoresPerType;

		public TribeTestModel()
		{
			mQuestions = new System.Collections.Generic.List<Question> ();
			mScoresPerType = new System.Collections.Generic.List<int> ();
			Results = new System.Collections.Generic.List<TribeTestResult>();
		
			JSONNode root = TribeTestJSON.JSON;
			JSONArray jsonQs = root["questions"] as JSONArray;
			JSONArray jsonResults = root ["results"] as JSONArray;
			foreach (JSONNode e in jsonQs) {
				Question q = new Question (e);
				mQuestions.Add (q);
			}

			// Ids start at 1, so Results[k] carries Id k+1. Result indexes the list directly and
			// does not look up by Id.
			int id = 1;
			foreach (JSONNode e in jsonResults) {
				TribeTestResult result = new TribeTestResult (id, e);
				Results.Add (result);
				id++;
			}
			
			mAnswers = new System.Collections.Generic.List<bool> ();

			// Numbering is 1-based. With 10 questions, HasNext is true for CurrentNo 1 through 9,
			// and Ended becomes true at 10.
			CurrentNo = 1;
		}

		/// <summary>
		/// Scores the next unanswered question, chosen by the number of answers so far rather than
		/// by CurrentNo. Callers advance CurrentNo separately with Next.
		/// </summary>
		public void Answer(bool isYes)
		{
			mAnswers.Add (isYes);
			int currentIndex = mAnswers.Count - 1;
			Question q = mQuestions [currentIndex];

			Debug.LogWarning (isYes ? "yes" : "no");

			string msg = "質問No " + (currentIndex + 1) +"のスコア\n";
			for (int i = 0; i < q.Scores.Count; i++) {
				Score s = q.Scores [i];
				// For example, a yes on a pair of yes 5 and no -5 adds 5 to that position, and a
				// no subtracts 5.
				int score = isYes ? s.Yes : s.No;
				msg += score + ", ";
				// Extends the totals list on first use of a position, so the first answered
				// question sets how many totals exist.
				if (mScoresPerType.Count <= i) {
					mScoresPerType.Add (0);
				}

				mScoresPerType [i] = mScoresPerType [i] + score;
			}
			Debug.LogWarning (msg);
			msg = "現在のスコア\n";
			// Only builds a log line of every current total. The state is not changed.
			mScoresPerType.ForEach(value => {
				msg += value + ", ";
			});
			Debug.LogWarning (msg);

		}

		public bool HasNext
		{
			get {
				return CurrentNo < mQuestions.Count;
			}
		}

		public int CurrentNo { get; private set; }

		public bool Ended
		{
			get {
				return !HasNext;
			}
		}

		public int Total
		{
			get {
				return mQuestions.Count;
			}
		}

		/// <summary>
		/// Returns a new array of the question texts in data order on every read.
		/// </summary>
		public string[] Questions
		{
			get {
				string[] qs = new string[Total];
				int current = 0;
				foreach (Question q in mQuestions) {
					qs [current++] = q.Text;
				}

				return qs;
			}
		}

		/// <summary>
		/// Only moves the question counter. Answers and totals are not touched.
		/// </summary>
		public void Next()
		{
			CurrentNo++;
		}

		/// <summary>
		/// Scans the totals in position order and keeps the first highest one. Ties therefore go to
		/// the lower position, and when all totals are equal, position 0 wins and yields index 6.
		/// At least one Answer must have been recorded so that there is a total for each mapped
		/// position.
		/// </summary>
		private int ResultIndex
		{
			get {
				int maxIndex = 0;
				int maxValue = int.MinValue;
				int numTypes = HTML_TYPE_INDEXS.Length;
				string msg = string.Empty;
				for (int i = 0; i < numTypes; i++) {
					int index = HTML_TYPE_INDEXS[i];
					int resultValue = mScoresPerType [i];

					// The comparison is strict, and maxValue starts at int.MinValue, so position 0
					// is always taken first and later positions replace it only with a larger
					// total.
					if (resultValue > maxValue) {
						maxIndex = index;
						maxValue = resultValue;
					}

					msg += resultValue + ", ";
				}

				Debug.LogWarning (msg);

				return maxIndex;
			}
		}

		/// <summary>
		/// Looks up the winning entry by list index, 0-based, from ResultIndex.
		/// </summary>
		public TribeTestResult Result
		{
			get {
				return Results [ResultIndex];
			}
		}
	}

}
