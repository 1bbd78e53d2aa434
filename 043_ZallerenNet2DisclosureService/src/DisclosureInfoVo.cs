/*
 * Carries one disclosure record's id, device type id, serial number and operation text as a
 * read-only value object.
 */
namespace Zalleren.Net2.DisclosureService
{
    /// <summary>
    /// The constructor stores its arguments without any checks, and the private setters prevent
    /// outside code from changing them.
    /// </summary>
    public class DisclosureInfoVo { public DisclosureInfoVo(int id, short deviceTypeId, int serialNo, string operation) { Id = id; DeviceTypeId = deviceTypeId; SerialNo = serialNo; Operation = operation; } public int Id { get; private set; } public short DeviceTypeId { get; private set; } public int SerialNo { get; private set; } public string Operation { get; private set; } }
}
