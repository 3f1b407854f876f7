/*
 * Holds one installed software package as six string fields plus a DeviceId property that has no
 * DataMember tag. The parameter constructor requires publisher, product and version and copies the
 * install date, software code and SWID id as given; the parameterless constructor and the setters
 * skip checks. Only the six DataMember fields are serialized to JSON or take part in Equals and
 * GetHashCode, while DeviceId appears only in ToString. Two records for the same package that
 * differ only in DeviceId therefore compare equal and hash alike.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WELTERIA.Core.Models {
  /// <summary>
  /// DataContract makes serialization opt-in: Json.NET and the data-contract serializer write only
  /// the DataMember properties, so DeviceId never appears in JSON.
  /// </summary>
  [DataContract]
  public class Software :  IEquatable<Software>
  {
    /// <summary>
    /// Default Constructor
    /// </summary>
    public Software() { }


    /// <summary>
    /// Initializes a new instance of the <see cref="Software" />class.
    /// </summary>
    /// <param name="Publisher">Publisher (required).</param>
    /// <param name="DiscoveredProduct">DiscoveredProduct (required).</param>
    /// <param name="DiscoveredVersion">DiscoveredVersion (required).</param>
    /// <param name="InstallDate">InstallDate.</param>
    /// <param name="SoftwareCode">SoftwareCode.</param>
    /// <param name="SwidUniqueId">SwidUniqueId.</param>
    public Software(string Publisher = null, string DiscoveredProduct = null, string DiscoveredVersion = null, string InstallDate = null, string SoftwareCode = null, string SwidUniqueId = null)
    {
      // to ensure "Publisher" is required (not null)
      if (Publisher == null) {
        // Required values are checked in parameter order. A call missing both Publisher and
        // DiscoveredVersion reports Publisher, and no object is produced.
        throw new InvalidDataException("Publisher is a required property for Software and cannot be null");
      }
      else {
        this.Publisher = Publisher;
      }
      // to ensure "DiscoveredProduct" is required (not null)
      if (DiscoveredProduct == null) {
        throw new InvalidDataException("DiscoveredProduct is a required property for Software and cannot be null");
      }
      else {
        this.DiscoveredProduct = DiscoveredProduct;
      }
      // to ensure "DiscoveredVersion" is required (not null)
      if (DiscoveredVersion == null) {
        throw new InvalidDataException("DiscoveredVersion is a required property for Software and cannot be null");
      }
      else {
        this.DiscoveredVersion = DiscoveredVersion;
      }
      // InstallDate is stored as a raw string with no date parsing or format check, so equality on
      // it is plain text comparison.
      this.InstallDate = InstallDate;
      this.SoftwareCode = SoftwareCode;
      this.SwidUniqueId = SwidUniqueId;
    }
    
    /// <summary>
    /// Gets or Sets Publisher
    /// </summary>
    [DataMember(Name="Publisher")]
    public string Publisher { get; set; }

    /// <summary>
    /// Gets or Sets DiscoveredProduct
    /// </summary>
    [DataMember(Name="DiscoveredProduct")]
    public string DiscoveredProduct { get; set; }

    /// <summary>
    /// Gets or Sets DiscoveredVersion
    /// </summary>
    [DataMember(Name="DiscoveredVersion")]
    public string DiscoveredVersion { get; set; }

    /// <summary>
    /// Gets or Sets InstallDate
    /// </summary>
    [DataMember(Name="InstallDate")]
    public string InstallDate { get; set; }

    /// <summary>
    /// Gets or Sets SoftwareCode
    /// </summary>
    [DataMember(Name="SoftwareCode")]
    public string SoftwareCode { get; set; }

    /// <summary>
    /// Gets or Sets SwidUniqueId
    /// </summary>
    [DataMember(Name="SwidUniqueId")]
    public string SwidUniqueId { get; set; }

    /// <summary>
    /// Gets or Sets DeviceId
    /// </summary>
    public string DeviceId { get; set; }
    
    /// <summary>
    /// Returns the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append("class Software {\n");
      // DeviceId is printed first even though it is not a data member. Any null field appends
      // nothing and leaves an empty value after its label.
      sb.Append("  DeviceId: ").Append(DeviceId).Append("\n");
      sb.Append("  Publisher: ").Append(Publisher).Append("\n");
      sb.Append("  DiscoveredProduct: ").Append(DiscoveredProduct).Append("\n");
      sb.Append("  DiscoveredVersion: ").Append(DiscoveredVersion).Append("\n");
      sb.Append("  InstallDate: ").Append(InstallDate).Append("\n");
      sb.Append("  SoftwareCode: ").Append(SoftwareCode).Append("\n");
      sb.Append("  SwidUniqueId: ").Append(SwidUniqueId).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }
  
    /// <summary>
    /// Returns the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public string ToJson()
    {
      // Null properties are omitted, and the data contract skips DeviceId. A record built with
      // only the three required values therefore serializes to exactly three keys.
      return JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings {
        NullValueHandling = NullValueHandling.Ignore
      });
    }

    /// <summary>
    /// Returns true if objects are equal
    /// </summary>
    /// <param name="obj">Object to be compared</param>
    /// <returns>Boolean</returns>
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type check makes a subclass instance unequal to a Software with the same fields.
      if (obj.GetType() != GetType()) return false;
      return Equals((Software)obj);
    }

    /// <summary>
    /// Returns true if Software instances are equal
    /// </summary>
    /// <param name="other">Instance of Software to be compared</param>
    /// <returns>Boolean</returns>
    public bool Equals(Software other)
    {
      // Goes through the == overload, which settles null through Object.Equals without re-entering
      // this method.
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
          
      // Compares the six data fields with case-sensitive ordinal string equality, where null
      // matches only null. DeviceId is left out, so records that differ only in DeviceId are
      // equal.
      return 
        (
          this.Publisher == other.Publisher ||
          this.Publisher != null &&
          this.Publisher.Equals(other.Publisher)
        ) && 
        (
          this.DiscoveredProduct == other.DiscoveredProduct ||
          this.DiscoveredProduct != null &&
          this.DiscoveredProduct.Equals(other.DiscoveredProduct)
        ) && 
        (
          this.DiscoveredVersion == other.DiscoveredVersion ||
          this.DiscoveredVersion != null &&
          this.DiscoveredVersion.Equals(other.DiscoveredVersion)
        ) && 
        (
          this.InstallDate == other.InstallDate ||
          this.InstallDate != null &&
          this.InstallDate.Equals(other.InstallDate)
        ) && 
        (
          this.SoftwareCode == other.SoftwareCode ||
          this.SoftwareCode != null &&
          this.SoftwareCode.Equals(other.SoftwareCode)
        ) && 
        (
          this.SwidUniqueId == other.SwidUniqueId ||
          this.SwidUniqueId != null &&
          this.SwidUniqueId.Equals(other.SwidUniqueId)
        );
    }

    /// <summary>
    /// Gets the hash code
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
      // Wraps on overflow instead of throwing.
      unchecked // Overflow is fine, just wrap
      {
        // Seeds with 41, then computes hash * 59 + field hash for each non-null field in order,
        // skipping nulls; DeviceId is left out to match Equals. For example, with Publisher
        // hashing to 3 and DiscoveredProduct to 5, the steps give 41 * 59 + 3 = 2422, then 2422 *
        // 59 + 5 = 142903.
        int hash = 41;
        if (this.Publisher != null)
          hash = hash * 59 + this.Publisher.GetHashCode();
        if (this.DiscoveredProduct != null)
          hash = hash * 59 + this.DiscoveredProduct.GetHashCode();
        if (this.DiscoveredVersion != null)
          hash = hash * 59 + this.DiscoveredVersion.GetHashCode();
        if (this.InstallDate != null)
          hash = hash * 59 + this.InstallDate.GetHashCode();
        if (this.SoftwareCode != null)
          hash = hash * 59 + this.SoftwareCode.GetHashCode();
        if (this.SwidUniqueId != null)
          hash = hash * 59 + this.SwidUniqueId.GetHashCode();
        return hash;
      }
    }

    #region Operators

    /// <summary>
    /// Equals
    /// </summary>
    public static bool operator ==(Software left, Software right)
    {
      // Object.Equals handles null on either side before calling Equals(object), so comparing with
      // null never throws.
      return Object.Equals(left, right);
    }

    /// <summary>
    /// Not Equals
    /// </summary>
    public static bool operator !=(Software left, Software right)
    {
      // Always the exact negation of ==.
      return !Object.Equals(left, right);
    }

    #endregion Operators

  }

}
