/*
 * Account view model for binding and display: company address, subscription flags, stored card
 * details and feature switches. Display attributes give the labels that data-annotation aware UIs
 * show.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
  public class AccountVm : ViewModelBase
  {
    /// <summary>
    /// The label reads Account Name although the property is CompanyName.
    /// </summary>
    [Display(Name = "Account Name")]
    public string CompanyName { get; set; }
    [Display(Name = "Address1")]
    public string Address1 { get; set; }
    [Display(Name = "Address2")]
    public string Address2 { get; set; }
    [Display(Name = "City")]
    public string City { get; set; }
    [Display(Name = "State")]
    public string State { get; set; }
    [Display(Name = "Zip/Postal Code")]
    public string Zip { get; set; }
    [Display(Name = "Country")]
    public string Country { get; set; }
    [Display(Name = "Country Code")]
    public string CountryCode { get; set; }
    [Display(Name = "Phone")]
    public string Phone { get; set; }

    /// <summary>
    /// These flags can stay null, which keeps not set apart from false; IsActive and IsSuspended
    /// below are plain bools and default to false.
    /// </summary>
    public DateTime? SubscriptionStart { get; set; }
    public bool? IsTrialSubscription { get; set; }
    public bool? IsMonthlySubscription { get; set; }
    public bool? IsAnnualSubscription { get; set; }
    public bool IsActive { get; set; }
    public bool IsSuspended { get; set; }

    #region Payment

    /// <summary>
    /// Nullable, so payment status can be unknown. The card fields after it are free strings with
    /// no validation attributes, so month and year arrive unparsed.
    /// </summary>
    public bool? HasPaymentMethod { get; set; }

    [Display(Name = "CardNumber")]
    public string CardNumber { get; set; }
    public string ExpirationMonth { get; set; }
    public string ExpirationYear { get; set; }
    public string CardHolderName { get; set; }
    public string CardHolderAddressLine1 { get; set; }
    public string CardHolderAddressLine2 { get; set; }
    public string CardHolderCity { get; set; }
    public string CardHolderState { get; set; }
    public string CardHolderZipCode { get; set; }
    public string CardHolderCountry { get; set; }
    public string CardHolderPhone { get; set; }
    public string CardHolderEmail { get; set; }

    #endregion Payment

    [Display(Name = "SMS Enabled")]
    public bool IsSMSEnabled { get; set; }
    public bool IsTraceableGoEnabled { get; set; }

    /// <summary>
    /// These settings carry no attributes, so no label or check applies to them.
    /// </summary>
    public bool IsInvoiceAccount { get; set; }
    public int PartnerId { get; set; }
    public bool IsPremium { get; set; }
    public ServiceLevel ServiceLevel { get; set; }
  }
}
