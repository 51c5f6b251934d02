/*
 * A named course group with a description and a list of slides; CourseDataModel holds a list of
 * these.
 */
using System.Collections.Generic;
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class GroupModel : IGroup
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public List<SlideModel> Slides { get; set; }
}
