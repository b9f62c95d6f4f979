// Stand-in for live2d.framework.L2DExpressionMotion of the Live2D Cubism 2 sample framework: an
// expression sets a group of parameters until another one replaces it. loadExpressionJsonV09 reads
// one JSON file that holds all expressions of a model:
//   { "fade_in": ms, "fade_out": ms, "values": { "DEFAULT": { "PARAM_ID": value, ... }, "LABEL": { ... } } }
// Every label becomes an expression; the values of "DEFAULT" apply to each label that does not set
// them itself. fade_in and fade_out are optional (0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace live2d.framework
{
	public class L2DExpressionMotion : AMotion
	{
		private const string DEFAULT_LABEL = "DEFAULT";

		private List<string> m_paramIds = new List<string>();
		private List<float> m_values = new List<float>();

		public static Dictionary<string, AMotion> loadExpressionJsonV09(byte[] buf)
		{
			Dictionary<string, object> root = (Dictionary<string, object>)new JsonReader(Encoding.UTF8.GetString(buf)).ReadValue();
			int fadeIn = root.ContainsKey("fade_in") ? Convert.ToInt32(root["fade_in"]) : 0;
			int fadeOut = root.ContainsKey("fade_out") ? Convert.ToInt32(root["fade_out"]) : 0;
			Dictionary<string, object> values = root.ContainsKey("values") ? (Dictionary<string, object>)root["values"] : new Dictionary<string, object>();
			Dictionary<string, object> defaults = values.ContainsKey(DEFAULT_LABEL) ? (Dictionary<string, object>)values[DEFAULT_LABEL] : new Dictionary<string, object>();

			Dictionary<string, AMotion> expressions = new Dictionary<string, AMotion>();
			foreach (KeyValuePair<string, object> pair in values) {
				Dictionary<string, object> parameters = (Dictionary<string, object>)pair.Value;
				L2DExpressionMotion expression = new L2DExpressionMotion();
				expression.setFadeIn(fadeIn);
				expression.setFadeOut(fadeOut);
				foreach (KeyValuePair<string, object> param in defaults) {
					if (!parameters.ContainsKey(param.Key)) {
						expression.m_paramIds.Add(param.Key);
						expression.m_values.Add(Convert.ToSingle(param.Value));
					}
				}
				foreach (KeyValuePair<string, object> param in parameters) {
					expression.m_paramIds.Add(param.Key);
					expression.m_values.Add(Convert.ToSingle(param.Value));
				}
				expressions[pair.Key] = expression;
			}
			return expressions;
		}

		// 表情は差し替えられるまで続く
		public override float getDurationMSec()
		{
			return -1f;
		}

		public override void updateParamExe(ALive2DModel model, float msec, float weight)
		{
			for (int i = 0; i < m_paramIds.Count; i++) {
				model.setParamFloat(model.getParamIndex(m_paramIds[i]), m_values[i], weight);
			}
		}

		/// <summary>
		/// Reads JSON objects, arrays, strings, numbers (as double), true, false and null.
		/// </summary>
		private class JsonReader
		{
			private string m_text;
			private int m_pos;

			public JsonReader(string text)
			{
				m_text = text;
			}

			public object ReadValue()
			{
				SkipSpace();
				char c = m_text[m_pos];
				if (c == '{') {
					Dictionary<string, object> obj = new Dictionary<string, object>();
					m_pos++;
					while (Next() != '}') {
						string key = ReadString();
						Expect(':');
						obj[key] = ReadValue();
						if (Next() == ',') {
							m_pos++;
						}
					}
					m_pos++;
					return obj;
				}
				if (c == '[') {
					List<object> list = new List<object>();
					m_pos++;
					while (Next() != ']') {
						list.Add(ReadValue());
						if (Next() == ',') {
							m_pos++;
						}
					}
					m_pos++;
					return list;
				}
				if (c == '"') {
					return ReadString();
				}
				int start = m_pos;
				while (m_pos < m_text.Length && ",}] \t\r\n".IndexOf(m_text[m_pos]) < 0) {
					m_pos++;
				}
				string word = m_text.Substring(start, m_pos - start);
				if (word == "true") {
					return true;
				}
				if (word == "false") {
					return false;
				}
				if (word == "null") {
					return null;
				}
				return double.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
			}

			private string ReadString()
			{
				Expect('"');
				StringBuilder sb = new StringBuilder();
				while (m_text[m_pos] != '"') {
					char c = m_text[m_pos++];
					if (c == '\\') {
						c = m_text[m_pos++];
						switch (c) {
						case 'n': c = '\n'; break;
						case 't': c = '\t'; break;
						case 'r': c = '\r'; break;
						case 'b': c = '\b'; break;
						case 'f': c = '\f'; break;
						case 'u':
							c = (char)Convert.ToInt32(m_text.Substring(m_pos, 4), 16);
							m_pos += 4;
							break;
						}
					}
					sb.Append(c);
				}
				m_pos++;
				return sb.ToString();
			}

			private char Next()
			{
				SkipSpace();
				return m_text[m_pos];
			}

			private void Expect(char c)
			{
				if (Next() != c) {
					throw new FormatException(string.Format("'{0}' expected at {1}", c, m_pos));
				}
				m_pos++;
			}

			private void SkipSpace()
			{
				while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos])) {
					m_pos++;
				}
			}
		}
	}
}
