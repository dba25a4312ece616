// Stand-in for the maker's BGC.Scripting library. The parser does small real checking: it lexes the
// script, rejects unbalanced brackets and unclosed strings and comments, and requires each given function,
// declared with its return type. It does not run scripts. Also the runtime context and the variable rectifier.
using System;
using System.Collections.Generic;
using LightJson;

namespace BGC.Scripting
{
	public class ScriptParsingException : Exception
	{
		public readonly int line;
		public readonly int column;

		public ScriptParsingException(int line, int column, string message) : base(message)
		{
			this.line = line;
			this.column = column;
		}
	}

	public class FunctionSignature
	{
		public readonly string identifierToken;
		public readonly Type returnType;

		public FunctionSignature(string identifierToken, Type returnType)
		{
			this.identifierToken = identifierToken;
			this.returnType = returnType;
		}
	}

	public static class ScriptParser
	{
		private static readonly Dictionary<Type, string> typeKeywords = new Dictionary<Type, string>
		{
			{ typeof(void), "void" },
			{ typeof(bool), "bool" },
			{ typeof(int), "int" },
			{ typeof(double), "double" },
			{ typeof(string), "string" },
		};

		private readonly struct Token
		{
			public readonly string text;
			public readonly int line;
			public readonly int column;
			public readonly int depth;

			public Token(string text, int line, int column, int depth)
			{
				this.text = text;
				this.line = line;
				this.column = column;
				this.depth = depth;
			}
		}

		public static void LexAndParseScript(string script, FunctionSignature[] functionSignatures)
		{
			List<Token> tokens = Lex(script ?? "", out int endLine, out int endColumn);

			foreach (FunctionSignature signature in functionSignatures)
			{
				int index = tokens.FindIndex(x => x.depth == 0 && x.text == signature.identifierToken);
				while (index > 0 && (index + 1 >= tokens.Count || tokens[index + 1].text != "("))
				{
					index = tokens.FindIndex(index + 1, x => x.depth == 0 && x.text == signature.identifierToken);
				}

				if (index <= 0)
				{
					throw new ScriptParsingException(endLine, endColumn, $"Missing required function: {typeKeywords[signature.returnType]} {signature.identifierToken}()");
				}

				if (tokens[index - 1].text != typeKeywords[signature.returnType])
				{
					throw new ScriptParsingException(tokens[index - 1].line, tokens[index - 1].column,
						$"Function {signature.identifierToken} must return {typeKeywords[signature.returnType]}, not {tokens[index - 1].text}");
				}
			}
		}

		private static List<Token> Lex(string script, out int line, out int column)
		{
			List<Token> tokens = new List<Token>();
			Stack<Token> openBrackets = new Stack<Token>();
			line = 1;
			column = 1;

			for (int i = 0; i < script.Length;)
			{
				int start = i;
				int startLine = line;
				int startColumn = column;
				char c = script[i];

				if (c == '/' && i + 1 < script.Length && script[i + 1] == '/')
				{
					while (i < script.Length && script[i] != '\n') i++;
				}
				else if (c == '/' && i + 1 < script.Length && script[i + 1] == '*')
				{
					i = script.IndexOf("*/", i + 2, StringComparison.Ordinal);
					if (i == -1)
					{
						throw new ScriptParsingException(startLine, startColumn, "Unclosed comment");
					}
					i += 2;
				}
				else if (c == '"')
				{
					for (i++; i < script.Length && script[i] != '"' && script[i] != '\n'; i++)
					{
						if (script[i] == '\\') i++;
					}
					if (i >= script.Length || script[i] != '"')
					{
						throw new ScriptParsingException(startLine, startColumn, "Unclosed string");
					}
					i++;
					tokens.Add(new Token(script.Substring(start, i - start), startLine, startColumn, openBrackets.Count));
				}
				else if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
				{
					while (i < script.Length && (char.IsLetterOrDigit(script[i]) || script[i] == '_' || script[i] == '.')) i++;
					tokens.Add(new Token(script.Substring(start, i - start), startLine, startColumn, openBrackets.Count));
				}
				else if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else
				{
					i++;
					if (")]}".IndexOf(c) != -1)
					{
						if (openBrackets.Count == 0 || "([{"[")]}".IndexOf(c)] != openBrackets.Pop().text[0])
						{
							throw new ScriptParsingException(startLine, startColumn, $"Unexpected '{c}'");
						}
					}
					tokens.Add(new Token(c.ToString(), startLine, startColumn, openBrackets.Count));
					if ("([{".IndexOf(c) != -1)
					{
						openBrackets.Push(tokens[tokens.Count - 1]);
					}
				}

				for (int j = start; j < i; j++)
				{
					if (script[j] == '\n')
					{
						line++;
						column = 1;
					}
					else
					{
						column++;
					}
				}
			}

			if (openBrackets.Count > 0)
			{
				Token unclosed = openBrackets.Peek();
				throw new ScriptParsingException(unclosed.line, unclosed.column, $"Unclosed '{unclosed.text}'");
			}

			return tokens;
		}
	}

	public class GlobalRuntimeContext
	{
		public readonly Dictionary<string, object> variables = new Dictionary<string, object>();

		public JsonObject Serialize()
		{
			JsonObject data = new JsonObject();
			foreach (KeyValuePair<string, object> variable in variables)
			{
				data.Add(variable.Key, variable.Value switch
				{
					bool value => value,
					int value => value,
					double value => value,
					_ => variable.Value?.ToString(),
				});
			}
			return data;
		}
	}

	public class KeyInfo
	{
		public readonly Type valueType;
		public readonly string key;

		public KeyInfo(Type valueType, string key)
		{
			this.valueType = valueType;
			this.key = key;
		}
	}

	public class InputRectificationContainer
	{
		public readonly HashSet<string> unsatisfiedVariables = new HashSet<string>();
		public readonly Dictionary<string, KeyInfo> typeMapping = new Dictionary<string, KeyInfo>();
	}
}
