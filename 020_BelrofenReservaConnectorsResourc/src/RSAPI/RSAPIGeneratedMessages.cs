// Message contracts of the operations whose svcutil output was missing, generated from the
// client's convenience methods (wrapper = operation name, result = <Op>Result).
using System.ServiceModel;

namespace Belrofen.Reserva.Connectors.ResourceScheduler.RSAPI;

[MessageContract(WrapperName = "GetKioskNodesByLocationHighLevel", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskNodesByLocationHighLevelRequest
{
    /// <summary>
    /// Every request contract here carries the caller's RSCredentials as a SOAP header element
    /// named after this field, in the service namespace, not in the body. The field is null on a
    /// new instance and nothing in these classes fills it in, so the caller assigns it before each
    /// send.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// IsWrapped places every body member inside one element named
    /// GetKioskNodesByLocationHighLevel. No Name is set on any member, so each element takes the
    /// field name exactly as written, and renaming locationId would change the XML the service
    /// receives.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int locationId;
    /// <summary>
    /// Order fixes the sequence of body elements inside the wrapper: locationId at 0, indent at 1,
    /// and so on up to 7. Inserting a member means renumbering every member after it, or the
    /// elements go out in a different sequence.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public bool indent;
    /// <summary>
    /// startDateTime is plain text. This contract applies no formatting or validation, so the
    /// caller builds the string, and whatever text it holds is sent as given.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 2)] public string startDateTime;
    /// <summary>
    /// duration is a long and this contract states no unit. ScheduleData.Duration, also a long, is
    /// documented in ticks, so a value copied from there is passed on unchanged.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 3)] public long duration;
    /// <summary>
    /// timeZoneId and timeZoneCode are separate strings, both null on a new instance. Neither is
    /// derived from the other here, so the caller sets whichever values the request needs.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 4)] public string timeZoneId;
    /// <summary>
    /// timeZoneCode sits at Order 5, directly after timeZoneId at 4.
    /// DetermineStartUpKioskNodeRequest keeps the same relative order for its two zone members.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 5)] public string timeZoneCode;
    /// <summary>
    /// includeNonHoteling is a bool, so on a new instance it is false rather than absent. A caller
    /// that wants it true has to set it explicitly.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 6)] public bool includeNonHoteling;
    /// <summary>
    /// enforceDeptHomeNode is the last body element, at Order 7, and like the other bools here it
    /// defaults to false. The reply is read from GetKioskNodesByLocationHighLevelResult, an array
    /// of KioskNodeSummaryData and the response wrapper's only body member.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 7)] public bool enforceDeptHomeNode;
}
[MessageContract(WrapperName = "GetKioskNodesByLocationHighLevelResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskNodesByLocationHighLevelResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public KioskNodeSummaryData[] GetKioskNodesByLocationHighLevelResult; }

[MessageContract(WrapperName = "GetKioskNodesByParentNode", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskNodesByParentNodeRequest
{
    /// <summary>
    /// GetKioskNodesByParentNode sends the credentials header and two body members. The reply
    /// arrives as an array of KioskNodeSummaryData in GetKioskNodesByParentNodeResult, the same
    /// element type the location-based node queries return.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// parentNodeId is an int at Order 0. Value-type fields cannot be null, so a request built
    /// without assigning it sends 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int parentNodeId;
    /// <summary>
    /// indent has the same name, type and position (Order 1) as in the location-based node
    /// requests, and it defaults to false.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public bool indent;
}
[MessageContract(WrapperName = "GetKioskNodesByParentNodeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskNodesByParentNodeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public KioskNodeSummaryData[] GetKioskNodesByParentNodeResult; }

[MessageContract(WrapperName = "GetKioskHotspotsByNode", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskHotspotsByNodeRequest
{
    /// <summary>
    /// GetKioskHotspotsByNode and GetKioskHotspotsByLink share one body shape, an int and then a
    /// linkType string, and both return KioskHotspotSummaryData arrays. Only the wrapper names and
    /// the int's element name differ.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// nodeId goes on the wire as the element "nodeId" at Order 0. It is an int, like the node ids
    /// of the kiosk node queries above.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int nodeId;
    /// <summary>
    /// linkType is a free string, and no allowed values are listed anywhere in these contracts. The
    /// caller supplies the exact text, and a null or misspelled value is sent as is.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public string linkType;
}
[MessageContract(WrapperName = "GetKioskHotspotsByNodeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskHotspotsByNodeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public KioskHotspotSummaryData[] GetKioskHotspotsByNodeResult; }

[MessageContract(WrapperName = "GetKioskHotspotsByLink", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskHotspotsByLinkRequest
{
    /// <summary>
    /// Same credentials header as every request. The body wrapper element here is
    /// GetKioskHotspotsByLink.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// linkId takes the place that nodeId holds in GetKioskHotspotsByNodeRequest. Both are ints at
    /// Order 0, so the two requests serialize identically apart from these element names and the
    /// wrappers.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int linkId;
    /// <summary>
    /// linkType has the same type and position (Order 1) as in the by-node request, so one string
    /// value can serve both calls.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public string linkType;
}
[MessageContract(WrapperName = "GetKioskHotspotsByLinkResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskHotspotsByLinkResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public KioskHotspotSummaryData[] GetKioskHotspotsByLinkResult; }

[MessageContract(WrapperName = "CheckInNow", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class CheckInNowRequest
{
    /// <summary>
    /// CheckInNow, CheckIn and CheckOut each send a single ReservationRequest body member named
    /// request. Each gets back a result typed only as BaseData, so the caller statically sees just
    /// BaseData's members.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The ReservationRequest is serialized when the message is sent. One instance can be reused
    /// across CheckInNow, CheckIn and CheckOut, and it sends the same content each time as long as
    /// it is not changed between calls.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRequest request;
}
[MessageContract(WrapperName = "CheckInNowResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class CheckInNowResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData CheckInNowResult; }

[MessageContract(WrapperName = "CheckIn", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class CheckInRequest
{
    /// <summary>
    /// Same shape as CheckInNowRequest. In the body, only the wrapper element name CheckIn tells it
    /// apart.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is the only body member, at Order 0, and it is null on a new instance until the
    /// caller assigns it.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRequest request;
}
[MessageContract(WrapperName = "CheckInResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class CheckInResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData CheckInResult; }

[MessageContract(WrapperName = "CheckOut", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class CheckOutRequest
{
    /// <summary>
    /// CheckOut mirrors CheckIn: one credentials header, one ReservationRequest body member, and a
    /// BaseData result read from CheckOutResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element name is lowercase "request", shared with the other reservation calls that take a
    /// ReservationRequest.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRequest request;
}
[MessageContract(WrapperName = "CheckOutResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class CheckOutResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData CheckOutResult; }

[MessageContract(WrapperName = "GetTimeZone", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetTimeZoneRequest
{
    /// <summary>
    /// GetTimeZone sends one string and returns a result typed as BaseData in GetTimeZoneResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element name is "tzCode" exactly as written. Nothing here checks that the code is
    /// non-empty before sending.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string tzCode;
}
[MessageContract(WrapperName = "GetTimeZoneResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetTimeZoneResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetTimeZoneResult; }

[MessageContract(WrapperName = "GetTimeZoneFromOlsonTimeZoneIndex", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetTimeZoneFromOlsonTimeZoneIndexRequest
{
    /// <summary>
    /// GetTimeZoneFromOlsonTimeZoneIndex sends one string and, like GetTimeZone, receives only a
    /// BaseData-typed result.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The member is spelled olsonTimezoneIndex, with a lowercase z, unlike the operation name's
    /// TimeZone. XML element names are case-sensitive, so this spelling must stay as it is.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string olsonTimezoneIndex;
}
[MessageContract(WrapperName = "GetTimeZoneFromOlsonTimeZoneIndexResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetTimeZoneFromOlsonTimeZoneIndexResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetTimeZoneFromOlsonTimeZoneIndexResult; }

[MessageContract(WrapperName = "GetAddressBookForUser", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAddressBookForUserRequest
{
    /// <summary>
    /// GetAddressBookForUser is keyed by a single int and, like the time zone calls, returns a
    /// result typed only as BaseData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// userId is an int and defaults to 0. GetUserRequest uses the same element name and type.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int userId;
}
[MessageContract(WrapperName = "GetAddressBookForUserResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAddressBookForUserResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetAddressBookForUserResult; }

[MessageContract(WrapperName = "GetAddressBookContacts", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAddressBookContactsRequest
{
    /// <summary>
    /// GetAddressBookContacts wraps its input in one AddressBookContactRequest object instead of
    /// loose fields, and returns an array of AddressBookContactSummaryData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is null on a new instance. Its own members decide what is sent inside this element.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public AddressBookContactRequest request;
}
[MessageContract(WrapperName = "GetAddressBookContactsResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAddressBookContactsResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public AddressBookContactSummaryData[] GetAddressBookContactsResult; }

[MessageContract(WrapperName = "GetAddressBookContact", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAddressBookContactRequest
{
    /// <summary>
    /// The single-contact read returns full AddressBookContactData, while the list call above
    /// returns only summary data for each contact.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// contactId is an int at Order 0. A default of 0 is sent if it is left unset.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int contactId;
}
[MessageContract(WrapperName = "GetAddressBookContactResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAddressBookContactResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public AddressBookContactData GetAddressBookContactResult; }

[MessageContract(WrapperName = "SubmitAddressBookContact", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitAddressBookContactRequest
{
    /// <summary>
    /// SubmitAddressBookContact sends an AddressBookContactData and gets one back in
    /// SubmitAddressBookContactResult. The result is a separately deserialized instance, so any
    /// values the service returns appear only there and not in the data object that was sent.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is the only body member. Sending it does not modify the caller's instance.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public AddressBookContactData data;
}
[MessageContract(WrapperName = "SubmitAddressBookContactResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitAddressBookContactResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public AddressBookContactData SubmitAddressBookContactResult; }

[MessageContract(WrapperName = "DeleteAddressBookContact", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteAddressBookContactRequest
{
    /// <summary>
    /// DeleteAddressBookContact takes only an int id, unlike the template, resource, user, setup
    /// and combination deletes in this file, which send the whole data object. Its result is still
    /// a full AddressBookContactData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element name is a lowercase "id". DeleteUdf and DeleteUdfType use a capitalised "Id"
    /// instead, and the two spellings are not interchangeable on the wire.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int id;
}
[MessageContract(WrapperName = "DeleteAddressBookContactResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteAddressBookContactResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public AddressBookContactData DeleteAddressBookContactResult; }

[MessageContract(WrapperName = "GetResourceCharacteristicTemplate", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceCharacteristicTemplateRequest
{
    /// <summary>
    /// The resource characteristic template operations are get by id, submit, delete by whole
    /// object, and apply to groups. Template ids are short in every request that carries one.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// templateId is a short (Int16), so ids above 32767 cannot be represented. An int id must be
    /// cast, and an unchecked cast of 40000 wraps to 40000 − 65536 = −25536.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short templateId;
}
[MessageContract(WrapperName = "GetResourceCharacteristicTemplateResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceCharacteristicTemplateResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceCharacteristicTemplateData GetResourceCharacteristicTemplateResult; }

[MessageContract(WrapperName = "SubmitResourceCharacteristicTemplate", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceCharacteristicTemplateRequest
{
    /// <summary>
    /// SubmitResourceCharacteristicTemplate sends and receives the same
    /// ResourceCharacteristicTemplateData type, so the result can be fed straight into a later
    /// submit or delete.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is serialized as it stands at send time. Later edits to the instance do not affect a
    /// message that has already been sent.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceCharacteristicTemplateData data;
}
[MessageContract(WrapperName = "SubmitResourceCharacteristicTemplateResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceCharacteristicTemplateResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceCharacteristicTemplateData SubmitResourceCharacteristicTemplateResult; }

[MessageContract(WrapperName = "DeleteResourceCharacteristicTemplate", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceCharacteristicTemplateRequest
{
    /// <summary>
    /// The delete passes the whole template object rather than its id, and it returns a
    /// ResourceCharacteristicTemplateData in DeleteResourceCharacteristicTemplateResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The body element is named "data", the same as in the submit request, with the same type at
    /// the same Order.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceCharacteristicTemplateData data;
}
[MessageContract(WrapperName = "DeleteResourceCharacteristicTemplateResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceCharacteristicTemplateResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceCharacteristicTemplateData DeleteResourceCharacteristicTemplateResult; }

[MessageContract(WrapperName = "ApplyResourceCharacteristicTemplate", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class ApplyResourceCharacteristicTemplateRequest
{
    /// <summary>
    /// ApplyResourceCharacteristicTemplate is the only template call with two body members, and its
    /// result is typed only as BaseData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// templateId has the same short width and element name as in
    /// GetResourceCharacteristicTemplateRequest, so one id value fits both requests.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short templateId;
    /// <summary>
    /// groupIdList is an int array at Order 1; its elements are ints, wider than the short template
    /// id. The array is null on a new instance until the caller assigns one.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public int[] groupIdList;
}
[MessageContract(WrapperName = "ApplyResourceCharacteristicTemplateResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class ApplyResourceCharacteristicTemplateResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData ApplyResourceCharacteristicTemplateResult; }

[MessageContract(WrapperName = "GetUdfs", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfsRequest
{
    /// <summary>
    /// GetUdfs has no body members, so its GetUdfs wrapper has no child elements and the
    /// credentials header is the only input. The reply is an array of UdfData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
}
[MessageContract(WrapperName = "GetUdfsResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfsResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfData[] GetUdfsResult; }

[MessageContract(WrapperName = "GetUdfTypes", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfTypesRequest
{
    /// <summary>
    /// GetUdfTypes returns an array of UdfTypeData and sends a single flag.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// includeImageData is a bool and defaults to false, so a request built without setting it
    /// sends false.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public bool includeImageData;
}
[MessageContract(WrapperName = "GetUdfTypesResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfTypesResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfTypeData[] GetUdfTypesResult; }

[MessageContract(WrapperName = "GetUdf", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfRequest
{
    /// <summary>
    /// GetUdf and GetUdfType each fetch one item by a short id, and they return UdfData and
    /// UdfTypeData respectively.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// udfId is a short, with the same 32767 ceiling as the template ids. Larger ints need an
    /// explicit cast, which wraps if unchecked.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short udfId;
}
[MessageContract(WrapperName = "GetUdfResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfData GetUdfResult; }

[MessageContract(WrapperName = "GetUdfType", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfTypeRequest
{
    /// <summary>
    /// Same shape as GetUdfRequest apart from the wrapper name and the member name.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element is named udfTypeId, and it is also a short at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short udfTypeId;
}
[MessageContract(WrapperName = "GetUdfTypeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUdfTypeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfTypeData GetUdfTypeResult; }

[MessageContract(WrapperName = "SubmitUdf", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitUdfRequest
{
    /// <summary>
    /// SubmitUdf is asymmetric: it sends UdfAdminData, but its result is typed UdfData. The caller
    /// therefore reads the outcome from a different type than the one it built.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is UdfAdminData, not UdfData, so a UdfData returned by GetUdf cannot be passed here
    /// without building an UdfAdminData from it.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfAdminData data;
}
[MessageContract(WrapperName = "SubmitUdfResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitUdfResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfData SubmitUdfResult; }

[MessageContract(WrapperName = "SubmitUdfType", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitUdfTypeRequest
{
    /// <summary>
    /// SubmitUdfType, unlike SubmitUdf, sends and receives the same UdfTypeData type.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is the single body member, at Order 0, and it is null until assigned.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfTypeData data;
}
[MessageContract(WrapperName = "SubmitUdfTypeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitUdfTypeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfTypeData SubmitUdfTypeResult; }

[MessageContract(WrapperName = "DeleteUdfType", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteUdfTypeRequest
{
    /// <summary>
    /// DeleteUdfType and DeleteUdf take a short id rather than a data object, and they return
    /// UdfTypeData and UdfData respectively.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The member is named Id with a capital I, so the element is "Id", unlike the lowercase "id"
    /// of DeleteAddressBookContactRequest. This casing must be kept.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short Id;
}
[MessageContract(WrapperName = "DeleteUdfTypeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteUdfTypeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfTypeData DeleteUdfTypeResult; }

[MessageContract(WrapperName = "DeleteUdf", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteUdfRequest
{
    /// <summary>
    /// Same shape as DeleteUdfTypeRequest. The two differ only in the wrapper name and the result
    /// type.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// Id is a short here as well, so UDF ids share the Int16 range of the other short ids.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short Id;
}
[MessageContract(WrapperName = "DeleteUdfResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteUdfResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UdfData DeleteUdfResult; }

[MessageContract(WrapperName = "GetNewReservation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetNewReservationRequest
{
    /// <summary>
    /// GetNewReservation and GetReservation both take a ReservationRequest and return a single
    /// ReservationData. In the body they differ only by wrapper name.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request at Order 0 is the only body member, and it is null on a new instance.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRequest request;
}
[MessageContract(WrapperName = "GetNewReservationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetNewReservationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData GetNewReservationResult; }

[MessageContract(WrapperName = "GetReservation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationRequest
{
    /// <summary>
    /// GetReservation has the same body shape as GetNewReservation and uses the same result type.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The same ReservationRequest instance can be passed to either operation, since both use the
    /// element name "request".
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRequest request;
}
[MessageContract(WrapperName = "GetReservationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData GetReservationResult; }

[MessageContract(WrapperName = "SubmitReservation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitReservationRequest
{
    /// <summary>
    /// SubmitReservation sends a ReservationData and gets one back. Sending does not update the
    /// data object, so callers read any values the service returns from SubmitReservationResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data carries the nested ReservationBaseData, ScheduleData and Resources in their XML orders
    /// 0, 1 and 2.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData data;
}
[MessageContract(WrapperName = "SubmitReservationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitReservationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData SubmitReservationResult; }

[MessageContract(WrapperName = "DeleteReservation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteReservationRequest
{
    /// <summary>
    /// DeleteReservation sends the whole ReservationData rather than an id, and returns a
    /// ReservationData in DeleteReservationResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null on a new instance, and the caller supplies the full reservation object.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData data;
}
[MessageContract(WrapperName = "DeleteReservationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteReservationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData DeleteReservationResult; }

[MessageContract(WrapperName = "GetReservations", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsRequest
{
    /// <summary>
    /// Each reservation query sends one request object whose type varies by query, and most return
    /// arrays. GetReservations returns ReservationSummaryData[].
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is a ReservationsRequest, the plainest of the query request types used here.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsRequest request;
}
[MessageContract(WrapperName = "GetReservationsResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsResult; }

[MessageContract(WrapperName = "GetReservationsByDescription", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByDescriptionRequest
{
    /// <summary>
    /// GetReservationsByDescription returns ReservationSummaryData[], the same element type as
    /// GetReservations.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The type is ReservationsByDescriptionRequest, not the ResourcesByDescriptionRequest in
    /// RSAPIData. The two are separate types and cannot be passed in each other's place.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByDescriptionRequest request;
}
[MessageContract(WrapperName = "GetReservationsByDescriptionResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByDescriptionResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsByDescriptionResult; }

[MessageContract(WrapperName = "GetReservationsByResource", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByResourceRequest
{
    /// <summary>
    /// GetReservationsByResource returns full ReservationData objects.
    /// GetReservationsByResourceReduced sends the same request type but returns
    /// ReservationSummaryData, so the caller picks the operation by the result type it needs.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is a ReservationsByResourceRequest at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByResourceRequest request;
}
[MessageContract(WrapperName = "GetReservationsByResourceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByResourceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData[] GetReservationsByResourceResult; }

[MessageContract(WrapperName = "GetReservationsByResourceReduced", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByResourceReducedRequest
{
    /// <summary>
    /// This reduced variant differs from GetReservationsByResource only in its wrapper names and
    /// its result element type.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// Both by-resource operations put ReservationsByResourceRequest at Order 0, so one request
    /// object can be passed to either.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByResourceRequest request;
}
[MessageContract(WrapperName = "GetReservationsByResourceReducedResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByResourceReducedResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsByResourceReducedResult; }

[MessageContract(WrapperName = "GetReservationsByDateReduced", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByDateReducedRequest
{
    /// <summary>
    /// GetReservationsByDateReduced takes a ReservationsByModifiedRequest. The request type's name
    /// does not match the operation name, so the type has to be taken from here rather than
    /// guessed.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element is still named "request", like every other reservation query.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByModifiedRequest request;
}
[MessageContract(WrapperName = "GetReservationsByDateReducedResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByDateReducedResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsByDateReducedResult; }

[MessageContract(WrapperName = "GetReservationsByLocation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByLocationRequest
{
    /// <summary>
    /// GetReservationsByLocation returns ReservationSummaryData[], like the other reduced queries.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is a ReservationsByLocationRequest, and it is null until assigned.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByLocationRequest request;
}
[MessageContract(WrapperName = "GetReservationsByLocationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByLocationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsByLocationResult; }

[MessageContract(WrapperName = "GetReservationsByGroup", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByGroupRequest
{
    /// <summary>
    /// GetReservationsByGroup follows the same single-request, summary-array pattern.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The type is ReservationsByGroupRequest, sent at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByGroupRequest request;
}
[MessageContract(WrapperName = "GetReservationsByGroupResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByGroupResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsByGroupResult; }

[MessageContract(WrapperName = "GetReservationsByAttendee", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByAttendeeRequest
{
    /// <summary>
    /// GetReservationsByAttendee also returns ReservationSummaryData[].
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is a ReservationsByAttendeeRequest. Its own members decide the content of this
    /// element.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsByAttendeeRequest request;
}
[MessageContract(WrapperName = "GetReservationsByAttendeeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsByAttendeeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationSummaryData[] GetReservationsByAttendeeResult; }

[MessageContract(WrapperName = "GetReservationsForSync", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsForSyncRequest
{
    /// <summary>
    /// GetReservationsForSync is the one reservation query here whose result is typed BaseData
    /// rather than an array.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is a ReservationsForSyncRequest at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationsForSyncRequest request;
}
[MessageContract(WrapperName = "GetReservationsForSyncResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationsForSyncResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetReservationsForSyncResult; }

[MessageContract(WrapperName = "AssignResourceToReservation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AssignResourceToReservationRequest
{
    /// <summary>
    /// AssignResourceToReservation sends the reservation and a resource request together and
    /// returns a ReservationData. The Resources array to pass into SubmitReservation is therefore
    /// read from AssignResourceToReservationResult, not from the data object that was sent.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is at Order 0 and comes before request at Order 1. Swapping the Order values would send
    /// the ResourceRequest element first.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData data;
    /// <summary>
    /// ResourceRequest holds ResourceId, IsCombo and SetupId; an unset SetupId goes out as 0 and an
    /// unset IsCombo as false.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public ResourceRequest request;
}
[MessageContract(WrapperName = "AssignResourceToReservationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AssignResourceToReservationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationData AssignResourceToReservationResult; }

[MessageContract(WrapperName = "GetExternalCrossReferences", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetExternalCrossReferencesRequest
{
    /// <summary>
    /// GetExternalCrossReferences sends two strings and returns an array of
    /// ExternalCrossReferenceData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// externalSystemReference at Order 0 has the same name and position as in
    /// GetExternalCrossReferenceByRSEntityRequest.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string externalSystemReference;
    /// <summary>
    /// externalSystemIds is a single string despite the plural name. This contract neither splits
    /// nor joins values, so any separator is the caller's to supply.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public string externalSystemIds;
}
[MessageContract(WrapperName = "GetExternalCrossReferencesResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetExternalCrossReferencesResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ExternalCrossReferenceData[] GetExternalCrossReferencesResult; }

[MessageContract(WrapperName = "GetExternalCrossReferenceByRSEntity", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetExternalCrossReferenceByRSEntityRequest
{
    /// <summary>
    /// GetExternalCrossReferenceByRSEntity returns a single ExternalCrossReferenceData rather than
    /// an array.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// This element is the same as externalSystemReference in GetExternalCrossReferencesRequest,
    /// with the same name and Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string externalSystemReference;
    /// <summary>
    /// resourceSchedulerEntityType is a free string at Order 1, and no list of allowed values
    /// appears here.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public string resourceSchedulerEntityType;
    /// <summary>
    /// resourceSchedulerEntityId is an int at Order 2 and defaults to 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 2)] public int resourceSchedulerEntityId;
}
[MessageContract(WrapperName = "GetExternalCrossReferenceByRSEntityResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetExternalCrossReferenceByRSEntityResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ExternalCrossReferenceData GetExternalCrossReferenceByRSEntityResult; }

[MessageContract(WrapperName = "SubmitExternalCrossReference", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitExternalCrossReferenceRequest
{
    /// <summary>
    /// SubmitExternalCrossReference sends and receives ExternalCrossReferenceData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null on a new instance and is serialized as it stands at send time.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ExternalCrossReferenceData data;
}
[MessageContract(WrapperName = "SubmitExternalCrossReferenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitExternalCrossReferenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ExternalCrossReferenceData SubmitExternalCrossReferenceResult; }

[MessageContract(WrapperName = "DeleteExternalCrossReference", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteExternalCrossReferenceRequest
{
    /// <summary>
    /// The cross-reference delete sends the whole object rather than an id.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The result, in DeleteExternalCrossReferenceResult, has the same type as this data member.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ExternalCrossReferenceData data;
}
[MessageContract(WrapperName = "DeleteExternalCrossReferenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteExternalCrossReferenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ExternalCrossReferenceData DeleteExternalCrossReferenceResult; }

[MessageContract(WrapperName = "GetResourceTree", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceTreeRequest
{
    /// <summary>
    /// The resource tree operations are a get by int id, plus submit and delete that send
    /// ResourceTreeData and receive ResourceTreeData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element name is a lowercase "id", an int at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int id;
}
[MessageContract(WrapperName = "GetResourceTreeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceTreeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTreeData GetResourceTreeResult; }

[MessageContract(WrapperName = "SubmitResourceTree", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceTreeRequest
{
    /// <summary>
    /// SubmitResourceTree returns ResourceTreeData in SubmitResourceTreeResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is the single body member, at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTreeData data;
}
[MessageContract(WrapperName = "SubmitResourceTreeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceTreeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTreeData SubmitResourceTreeResult; }

[MessageContract(WrapperName = "DeleteResourceTree", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceTreeRequest
{
    /// <summary>
    /// DeleteResourceTree sends the whole tree object, like the other object-based deletes in this
    /// file.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null until the caller assigns it.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTreeData data;
}
[MessageContract(WrapperName = "DeleteResourceTreeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceTreeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTreeData DeleteResourceTreeResult; }

[MessageContract(WrapperName = "DeleteMessageEventsByObjectIdAndDate", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteMessageEventsByObjectIdAndDateRequest
{
    /// <summary>
    /// DeleteMessageEventsByObjectIdAndDate sends three body members and returns an array of
    /// MessageEventData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// objectId is an int at Order 0 and defaults to 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int objectId;
    /// <summary>
    /// runDate is a string, not a DateTime, so this contract applies no format. The caller formats
    /// the date before sending.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public string runDate;
    /// <summary>
    /// objectType is the last element, at Order 2, after runDate. It is a free string with no
    /// values listed here.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 2)] public string objectType;
}
[MessageContract(WrapperName = "DeleteMessageEventsByObjectIdAndDateResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteMessageEventsByObjectIdAndDateResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public MessageEventData[] DeleteMessageEventsByObjectIdAndDateResult; }

[MessageContract(WrapperName = "GetAssemblyVersion", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAssemblyVersionRequest
{
    /// <summary>
    /// GetAssemblyVersion has no body members; only the credentials header is sent, and the result
    /// is typed BaseData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
}
[MessageContract(WrapperName = "GetAssemblyVersionResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAssemblyVersionResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetAssemblyVersionResult; }

[MessageContract(WrapperName = "GetConfigurationSetting", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetConfigurationSettingRequest
{
    /// <summary>
    /// GetConfigurationSetting sends one setting name and returns a ConfigurationSettingData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// settingName is passed as given, and nothing here checks it against a known list.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string settingName;
}
[MessageContract(WrapperName = "GetConfigurationSettingResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetConfigurationSettingResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ConfigurationSettingData GetConfigurationSettingResult; }

[MessageContract(WrapperName = "GetSearchableUserDefinedFields", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetSearchableUserDefinedFieldsRequest
{
    /// <summary>
    /// GetSearchableUserDefinedFields is header-only like GetUdfs, but its result is typed BaseData
    /// rather than an array.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
}
[MessageContract(WrapperName = "GetSearchableUserDefinedFieldsResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetSearchableUserDefinedFieldsResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetSearchableUserDefinedFieldsResult; }

[MessageContract(WrapperName = "GetAssignedSearchableUserDefinedFields", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAssignedSearchableUserDefinedFieldsRequest
{
    /// <summary>
    /// GetAssignedSearchableUserDefinedFields sends two bool flags and returns BaseData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// Hoteling is PascalCase, so its element is "Hoteling", unlike the camelCase members of most
    /// requests here.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public bool Hoteling;
    /// <summary>
    /// NonHoteling also defaults to false, so a request that sets neither flag sends false for
    /// both.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public bool NonHoteling;
}
[MessageContract(WrapperName = "GetAssignedSearchableUserDefinedFieldsResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetAssignedSearchableUserDefinedFieldsResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData GetAssignedSearchableUserDefinedFieldsResult; }

[MessageContract(WrapperName = "GetNewReservationRecurrence", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetNewReservationRecurrenceRequest
{
    /// <summary>
    /// GetNewReservationRecurrence and GetReservationRecurrence both take a
    /// ReservationRecurrenceRequest and return ReservationRecurrenceData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// request is at Order 0 and is null until assigned.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceRequest request;
}
[MessageContract(WrapperName = "GetNewReservationRecurrenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetNewReservationRecurrenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData GetNewReservationRecurrenceResult; }

[MessageContract(WrapperName = "GetReservationRecurrence", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationRecurrenceRequest
{
    /// <summary>
    /// Same shape as GetNewReservationRecurrenceRequest apart from the wrapper name.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The same ReservationRecurrenceRequest instance can be passed to either recurrence read.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceRequest request;
}
[MessageContract(WrapperName = "GetReservationRecurrenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetReservationRecurrenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData GetReservationRecurrenceResult; }

[MessageContract(WrapperName = "DeleteReservationRecurrence", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteReservationRecurrenceRequest
{
    /// <summary>
    /// DeleteReservationRecurrence sends the whole recurrence object and returns
    /// ReservationRecurrenceData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is ReservationRecurrenceData, the type both recurrence reads return, so a read result
    /// can be passed here directly.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData data;
}
[MessageContract(WrapperName = "DeleteReservationRecurrenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteReservationRecurrenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData DeleteReservationRecurrenceResult; }

[MessageContract(WrapperName = "EditReservationRecurrence", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class EditReservationRecurrenceRequest
{
    /// <summary>
    /// Edit and Submit recurrence share one body shape, data plus ForceCopyAttendeesToRS. Edit's
    /// result is typed only as BaseData, while Submit returns ReservationRecurrenceData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data at Order 0 comes before the flag at Order 1.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData data;
    /// <summary>
    /// ForceCopyAttendeesToRS is PascalCase and a bool, so unless it is set the flag goes out
    /// false.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public bool ForceCopyAttendeesToRS;
}
[MessageContract(WrapperName = "EditReservationRecurrenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class EditReservationRecurrenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData EditReservationRecurrenceResult; }

[MessageContract(WrapperName = "SubmitReservationRecurrence", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitReservationRecurrenceRequest
{
    /// <summary>
    /// SubmitReservationRecurrence returns the recurrence data type in
    /// SubmitReservationRecurrenceResult, unlike EditReservationRecurrence.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is the recurrence to submit, and the caller's instance is not updated by the call.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData data;
    /// <summary>
    /// Same name, type and Order as the flag in EditReservationRecurrenceRequest.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public bool ForceCopyAttendeesToRS;
}
[MessageContract(WrapperName = "SubmitReservationRecurrenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitReservationRecurrenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData SubmitReservationRecurrenceResult; }

[MessageContract(WrapperName = "AssignResourceToReservationRecurrence", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AssignResourceToReservationRecurrenceRequest
{
    /// <summary>
    /// AssignResourceToReservationRecurrence mirrors AssignResourceToReservation for recurrence
    /// data. Its result, however, is only BaseData rather than the updated object.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data at Order 0 is ReservationRecurrenceData, not ReservationData.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ReservationRecurrenceData data;
    /// <summary>
    /// request is the same ResourceRequest type used by AssignResourceToReservationRequest, so one
    /// instance can serve both.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public ResourceRequest request;
}
[MessageContract(WrapperName = "AssignResourceToReservationRecurrenceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AssignResourceToReservationRecurrenceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData AssignResourceToReservationRecurrenceResult; }

[MessageContract(WrapperName = "GetResource", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceRequest
{
    /// <summary>
    /// The resource operations are a get by int id, plus submit and delete that send and receive
    /// ResourceData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// resourceId is an int, the same type as ResourceRequest.ResourceId and
    /// ReservationResourceData.ResourceId.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int resourceId;
}
[MessageContract(WrapperName = "GetResourceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceData GetResourceResult; }

[MessageContract(WrapperName = "SubmitResource", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceRequest
{
    /// <summary>
    /// SubmitResource returns ResourceData in SubmitResourceResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null on a new instance, and it is not changed by sending.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceData data;
}
[MessageContract(WrapperName = "SubmitResourceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceData SubmitResourceResult; }

[MessageContract(WrapperName = "DeleteResource", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceRequest
{
    /// <summary>
    /// DeleteResource sends the whole ResourceData rather than the id.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// Same element name and type as the submit request's data member.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceData data;
}
[MessageContract(WrapperName = "DeleteResourceResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceData DeleteResourceResult; }

[MessageContract(WrapperName = "GetResourceType", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceTypeRequest
{
    /// <summary>
    /// The resource type operations key the get by a short id, and submit and delete send
    /// ResourceTypeData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// resourceTypeId is a short, limited to 32767 like the template and UDF ids.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public short resourceTypeId;
}
[MessageContract(WrapperName = "GetResourceTypeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceTypeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTypeData GetResourceTypeResult; }

[MessageContract(WrapperName = "SubmitResourceType", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceTypeRequest
{
    /// <summary>
    /// SubmitResourceType returns ResourceTypeData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is the single body member, at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTypeData data;
}
[MessageContract(WrapperName = "SubmitResourceTypeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitResourceTypeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTypeData SubmitResourceTypeResult; }

[MessageContract(WrapperName = "DeleteResourceType", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceTypeRequest
{
    /// <summary>
    /// DeleteResourceType sends the whole object and returns ResourceTypeData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null until the caller assigns it.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTypeData data;
}
[MessageContract(WrapperName = "DeleteResourceTypeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteResourceTypeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceTypeData DeleteResourceTypeResult; }

[MessageContract(WrapperName = "GetCombination", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetCombinationRequest
{
    /// <summary>
    /// The combination operations are a get by int id, plus submit and delete that send and receive
    /// CombinationData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// combinationId is an int, wider than the short ids used for templates, UDFs and resource
    /// types.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int combinationId;
}
[MessageContract(WrapperName = "GetCombinationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetCombinationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public CombinationData GetCombinationResult; }

[MessageContract(WrapperName = "SubmitCombination", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitCombinationRequest
{
    /// <summary>
    /// SubmitCombination returns CombinationData in SubmitCombinationResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is serialized as it stands at send time.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public CombinationData data;
}
[MessageContract(WrapperName = "SubmitCombinationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitCombinationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public CombinationData SubmitCombinationResult; }

[MessageContract(WrapperName = "DeleteCombination", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteCombinationRequest
{
    /// <summary>
    /// DeleteCombination sends the whole CombinationData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The result has the same type as this data member.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public CombinationData data;
}
[MessageContract(WrapperName = "DeleteCombinationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteCombinationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public CombinationData DeleteCombinationResult; }

[MessageContract(WrapperName = "GetUser", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUserRequest
{
    /// <summary>
    /// The user operations are a get by int id, plus submit and delete that send and receive
    /// UserData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// userId has the same element name and int type as in GetAddressBookForUserRequest.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int userId;
}
[MessageContract(WrapperName = "GetUserResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetUserResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UserData GetUserResult; }

[MessageContract(WrapperName = "SubmitUser", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitUserRequest
{
    /// <summary>
    /// SubmitUser returns UserData in SubmitUserResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null on a new instance.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UserData data;
}
[MessageContract(WrapperName = "SubmitUserResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitUserResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UserData SubmitUserResult; }

[MessageContract(WrapperName = "DeleteUser", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteUserRequest
{
    /// <summary>
    /// DeleteUser sends the whole UserData rather than an id.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// Same name, type and Order as the submit request's data member.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UserData data;
}
[MessageContract(WrapperName = "DeleteUserResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteUserResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public UserData DeleteUserResult; }

[MessageContract(WrapperName = "AuthenticateByRFID", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByRFIDRequest
{
    /// <summary>
    /// Of the four Authenticate operations, three send one string each and the password variant
    /// sends none. Every one of them has a result typed BaseData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// keycardId is a string, passed through without any format check.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string keycardId;
}
[MessageContract(WrapperName = "AuthenticateByRFIDResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByRFIDResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData AuthenticateByRFIDResult; }

[MessageContract(WrapperName = "AuthenticateByAccessCode", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByAccessCodeRequest
{
    /// <summary>
    /// AuthenticateByAccessCode has the same shape as AuthenticateByRFID apart from its names.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// accessCode is a string at Order 0, and it is null until assigned.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string accessCode;
}
[MessageContract(WrapperName = "AuthenticateByAccessCodeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByAccessCodeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData AuthenticateByAccessCodeResult; }

[MessageContract(WrapperName = "AuthenticateByExternalAccessId", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByExternalAccessIdRequest
{
    /// <summary>
    /// AuthenticateByExternalAccessId follows the same single-string pattern.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// The element is named externalAccessUserId exactly, although the operation name says
    /// ExternalAccessId.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public string externalAccessUserId;
}
[MessageContract(WrapperName = "AuthenticateByExternalAccessIdResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByExternalAccessIdResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData AuthenticateByExternalAccessIdResult; }

[MessageContract(WrapperName = "AuthenticateByPassword", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByPasswordRequest
{
    /// <summary>
    /// AuthenticateByPassword has no body members, so the RSCredentials header with its Username
    /// and Password is the only thing sent. Those must be filled in for this call to carry
    /// anything.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
}
[MessageContract(WrapperName = "AuthenticateByPasswordResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class AuthenticateByPasswordResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData AuthenticateByPasswordResult; }

[MessageContract(WrapperName = "GetSetup", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetSetupRequest
{
    /// <summary>
    /// The setup operations are a get by int id, plus submit and delete that send and receive
    /// SetupData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// setupId is an int, the same type as ResourceRequest.SetupId, so a value read from one can be
    /// used in the other without conversion.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int setupId;
}
[MessageContract(WrapperName = "GetSetupResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetSetupResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public SetupData GetSetupResult; }

[MessageContract(WrapperName = "SubmitSetup", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitSetupRequest
{
    /// <summary>
    /// SubmitSetup returns SetupData in SubmitSetupResult.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is the single body member, at Order 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public SetupData data;
}
[MessageContract(WrapperName = "SubmitSetupResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class SubmitSetupResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public SetupData SubmitSetupResult; }

[MessageContract(WrapperName = "DeleteSetup", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteSetupRequest
{
    /// <summary>
    /// DeleteSetup sends the whole SetupData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// data is null until the caller assigns it.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public SetupData data;
}
[MessageContract(WrapperName = "DeleteSetupResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DeleteSetupResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public SetupData DeleteSetupResult; }

[MessageContract(WrapperName = "GetResourceSetups", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSetupsRequest
{
    /// <summary>
    /// GetResourceSetups sends one flag and returns an array of ResourceSetupSummaryData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// onlyInUse defaults to false, so a request built without setting it sends false.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public bool onlyInUse;
}
[MessageContract(WrapperName = "GetResourceSetupsResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetResourceSetupsResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public ResourceSetupSummaryData[] GetResourceSetupsResult; }

[MessageContract(WrapperName = "DetermineStartUpKioskNode", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DetermineStartUpKioskNodeRequest
{
    /// <summary>
    /// DetermineStartUpKioskNode has the most body members of any request here, ten after the
    /// header at Orders 0 to 9, and its result is typed BaseData.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// nodeId is an int at Order 0 and defaults to 0.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int nodeId;
    /// <summary>
    /// The element name is "userLocId" exactly, an int at Order 1.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public int userLocId;
    /// <summary>
    /// userDepartment is a free string sent as given.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 2)] public string userDepartment;
    /// <summary>
    /// start, end and startTime (Orders 3 to 5) are all strings, and this contract does no parsing,
    /// so their formats are up to the caller.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 3)] public string start;
    /// <summary>
    /// end is a separate string from start, and nothing here checks that it follows start.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 4)] public string end;
    /// <summary>
    /// startTime is sent in addition to start and is not derived from it.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 5)] public string startTime;
    /// <summary>
    /// duration is a long, the same type as in GetKioskNodesByLocationHighLevelRequest; no unit is
    /// stated here.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 6)] public long duration;
    /// <summary>
    /// hotelingOnly defaults to false on a new instance.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 7)] public bool hotelingOnly;
    /// <summary>
    /// timeZoneId at Order 8 comes before timeZoneCode at 9, in the same relative order as in the
    /// high-level node request.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 8)] public string timeZoneId;
    /// <summary>
    /// timeZoneCode is the final body element and is null until assigned.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 9)] public string timeZoneCode;
}
[MessageContract(WrapperName = "DetermineStartUpKioskNodeResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class DetermineStartUpKioskNodeResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public BaseData DetermineStartUpKioskNodeResult; }

[MessageContract(WrapperName = "GetKioskNodesByLocation", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskNodesByLocationRequest
{
    /// <summary>
    /// GetKioskNodesByLocation takes only locationId and indent, the first two members of the
    /// high-level request in the same order, and returns the same KioskNodeSummaryData[] type.
    /// </summary>
    [MessageHeader(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05")] public RSCredentials RSCredentials;
    /// <summary>
    /// locationId is an int at Order 0, the same as in GetKioskNodesByLocationHighLevelRequest.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public int locationId;
    /// <summary>
    /// indent at Order 1 defaults to false, as in the other node queries.
    /// </summary>
    [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 1)] public bool indent;
}
[MessageContract(WrapperName = "GetKioskNodesByLocationResponse", WrapperNamespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", IsWrapped = true)]
public partial class GetKioskNodesByLocationResponse { [MessageBodyMember(Namespace = "http://PeopleCube.ResourceScheduler.WebService/2007/05", Order = 0)] public KioskNodeSummaryData[] GetKioskNodesByLocationResult; }
