/*
 * Holds concrete Content and Parameter lists built from interface lists, so the whole set travels
 * as plain data.
 */
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;
namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// This class represents a collection of Content and Parameters.
  /// </summary>
  public class ContentParametersDTO
  {
    #region Properties

    public List<Content> Content
    {
      get;
      set;
    }


    public List<Parameter> Parameters
    {
      get;
      set;
    }

    #endregion

    public ContentParametersDTO()
    {
      Content = new List<Content>();
      this.Parameters = new List<Parameter>();
    }

    /// <summary>
    /// Chains to the parameterless constructor so both lists exist before each loop adds a new
    /// Content or Parameter built from each item, in input order. A null list argument throws in
    /// its loop.
    /// </summary>
    public ContentParametersDTO(IList<IContent> contentList, IList<IParameter> paramList) : this()
    {
      foreach (var content in contentList)
      {
        this.Content.Add(new Content(content));
      }

      foreach (var param in paramList)
      {
        Parameters.Add(new Parameter(param));
      }
    }
  }
}
