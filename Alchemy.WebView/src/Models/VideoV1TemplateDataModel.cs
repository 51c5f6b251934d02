/*
 * Video template data: a source, a webvtt string and a list of ICue cues.
 */
using System.Collections.Generic;
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class VideoV1TemplateDataModel
{
    public string src { get; set; }

    public string webvtt { get; set; }

    public List<ICue> Cues { get; set; }
}
