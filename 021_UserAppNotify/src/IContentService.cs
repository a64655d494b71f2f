/*
 * WCF contract of the content service: insert records, clear one user's records by SID, or clear
 * everything; each call returns an int.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Content;

namespace UserAppNotify
{
  [ServiceContract(Namespace = "AVCLS")]
  public interface IContentService : IDisposable
  {
    [OperationContract]
    int InsertData(List<SimpleContent> contents);
    [OperationContract]
    int ClearUserData(string SID);
    [OperationContract]
    int ClearAllData();
  }
}
