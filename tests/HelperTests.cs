/*
 * Checks the Helpers text and coordinate functions on small fixed inputs: BOM removal, an XML
 * reader that must not fetch an external entity, save and time formats, and position rounding.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Helpers;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void Texts_drop_the_BOM_and_resolve_no_external_entity()
    {
        string dtd = Path.GetTempFileName();
        File.WriteAllText(dtd, "<!ENTITY e \"secret\">");
        // The entity is defined only in the temp DTD file, so its text appears only if the reader
        // loads that file; an XmlException from the unresolved entity is caught.
        string xml = $"<!DOCTYPE r SYSTEM \"file://{dtd}\"><r>&e;</r>";
        var asset = new TextAsset { bytes = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(xml)).ToArray() };
        Assert.Equal(xml, Texts.GetTextWithoutBOM(asset));

        var text = new StringBuilder();
        XmlTextReader reader = Texts.GetReader(asset);
        reader.EntityHandling = EntityHandling.ExpandEntities;
        try
        {
            while (reader.Read()) text.Append(reader.Value);
        }
        catch (XmlException)
        {
        }
        Assert.DoesNotContain("secret", text.ToString());
    }

    [Fact]
    public void Save_format_time_format_and_board_coordinates()
    {
        Assert.Equal("7|1|0|2.5|", Texts.ToSaveFormat(7) + Texts.ToSaveFormat(true) + Texts.ToSaveFormat(false) + Texts.ToSaveFormat(2.5f));
        // The last field counts tenths of a second without rounding: 0.37 s gives 03, and 0.99 s
        // gives 09.
        Assert.Equal("02:05:03", Texts.FormatTime(125.37f));
        Assert.Equal("00:59:09", Texts.FormatTime(59.99f));
        Vector2 v = Coordinates.PosToBoardCoord(new Vector3(-4.2f, 2.2f, 0));
        Assert.Equal((-4f, 2f), (v.x, v.y));
    }
}
