/*
 * Parses CSV text into rows of cell strings by combining Sprache parsers from single characters up
 * to cells, records and the whole input. Quoted cells may hold commas and line breaks; unquoted
 * cells may be empty.
 */
using System;
using System.Collections.Generic;
using Sprache;

namespace NorreVio.App.Client.Services.CsvConversion;

public class CsvParser
{
    static readonly Parser<char> _cellSeparator =
        Parse.Char(',');

    static readonly Parser<char> _quotedCellDelimiter =
        Parse.Char('"');

    static readonly Parser<char> _quoteEscape =
        Parse.Char('"'); // RFC-4180 style

    /// <summary>
    /// A doubled quote inside a quoted cell reads as one quote: "a""b" gives a"b.
    /// </summary>
    static readonly Parser<char> _quotedCellContent =
        Parse.Except(Parse.AnyChar, _quotedCellDelimiter)
            .Or(Escaped(_quotedCellDelimiter));

    /// <summary>
    /// A lone \r is not a line break here, so it stays inside an unquoted cell.
    /// </summary>
    static readonly Parser<string> _newLine =
        Parse.Text(Parse.String("\r\n").Or(Parse.String("\n")));

    /// <summary>
    /// Unquoted cells stop at a comma or at a line break.
    /// </summary>
    static readonly Parser<char> _literalCellContent =
        Parse.Except(Parse.Except(Parse.AnyChar, _cellSeparator), _newLine);

    static readonly Parser<string> _quotedCell =
        from open     in _quotedCellDelimiter
        from content  in Parse.Text(Parse.Many(_quotedCellContent))
        from end      in _quotedCellDelimiter
        select content;

    /// <summary>
    /// Accepts end of input, a final line break before the end, or a line break followed by more
    /// records.
    /// </summary>
    static readonly Parser<string> _recordTerminator =
        Parse.XOr(Parse.End(Parse.Return("")), Parse.End(_newLine))
            .Or(_newLine);

    static readonly Parser<string> _cell =
        _quotedCell.XOr(Parse.Text(Parse.XMany(_literalCellContent)));

    /// <summary>
    /// Example: a,"b""c" followed by \n gives the cells a and b"c.
    /// </summary>
    static readonly Parser<IEnumerable<string>> _record =
        from leading   in _cell
        from rest      in Parse.Many(from _ in _cellSeparator from cell in _cell select cell)
        from terminator in _recordTerminator
        select Cons(leading, rest);

    static readonly Parser<IEnumerable<IEnumerable<string>>> _csv =
        Parse.XMany(_record).End();

    /// <summary>
    /// The escape quote is consumed and dropped, and the value of the following parser is kept.
    /// </summary>
    static Parser<T> Escaped<T>(Parser<T> following)
    {
        return from escape in _quoteEscape
            from f in following
            select f;
    }

    static IEnumerable<T> Cons<T>(T head, IEnumerable<T> rest)
    {
        yield return head;
        foreach (var item in rest)
            yield return item;
    }

    /// <summary>
    /// Sprache's Parse throws a ParseException unless complete records reach the end of input.
    /// </summary>
    public static IEnumerable<IEnumerable<string>> FromCsv(string input)
    {
        return _csv.Parse(input);
    }
}
