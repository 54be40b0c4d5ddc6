// Stand-in for Voxel Busters' Native Plugins: billing answers unpaid, sharing is closed at once, local notifications are recorded and logged.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState { PURCHASED, FAILED }
    public enum eBillingTransactionVerificationState { SUCCESS, FAILED }
    public enum eShareResult { CLOSED }
    public enum eNotificationRepeatInterval { NONE }

    public static class NPBinding
    {
        public static readonly Billing Billing = new Billing();
        public static readonly Sharing Sharing = new Sharing();
        public static readonly NotificationService NotificationService = new NotificationService();
    }

    public class BillingProduct
    {
        public string ProductIdentifier { get; internal set; }
        public string Description { get; internal set; }
    }

    public class BillingTransaction
    {
        public eBillingTransactionState TransactionState { get; internal set; }
        public eBillingTransactionVerificationState VerificationState { get; internal set; }
    }

    public class Billing
    {
        public delegate void RequestForBillingProductsCompletion(BillingProduct[] _products, string _error);
        public delegate void ProductPurchaseCompletion(BillingTransaction _transaction);

        public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;
        public static event ProductPurchaseCompletion DidFinishProductPurchaseEvent;

        // Test-only hook: the next BuyProduct answers purchased and verified (then it is unpaid again).
        public static bool TestPaysNextPurchase;

        public BillingProduct GetStoreProduct(string _productIdentifier)
        {
            // Any identifier gives a product at once here, described by its own identifier, with
            // no store request as the plugin makes.
            return new BillingProduct { ProductIdentifier = _productIdentifier, Description = _productIdentifier };
        }

        public void BuyProduct(BillingProduct _product)
        {
            // Unlike the plugin, which goes through the platform store, the purchase ends during
            // this call: failed and unverified unless TestPaysNextPurchase was set, and this call
            // clears the flag.
            bool paid = TestPaysNextPurchase;
            TestPaysNextPurchase = false;
            string id = _product == null ? null : _product.ProductIdentifier;
            Debug.Log("Billing: purchase of " + id + (paid ? " paid" : " failed (no store here)"));
            if (DidFinishProductPurchaseEvent != null) DidFinishProductPurchaseEvent(new BillingTransaction
            {
                TransactionState = paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED,
                VerificationState = paid ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.FAILED
            });
        }
    }

    public class ShareComposer
    {
        public string Text;
    }

    public class WhatsAppShareComposer : ShareComposer { }

    public class FBShareComposer : ShareComposer
    {
        public string URL;
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        public void ShowView(ShareComposer _composer, SharingCompletion _onCompletion)
        {
            // No view is shown here: the completion runs at once with CLOSED.
            Debug.Log("Sharing: " + _composer.GetType().Name + " closed");
            if (_onCompletion != null) _onCompletion(eShareResult.CLOSED);
        }
    }

    public class CrossPlatformNotification
    {
        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public AndroidSpecificProperties AndroidProperties;

        public class AndroidSpecificProperties
        {
            public string ContentTitle, TickerText, LargeIcon;
        }
    }

    public class NotificationService
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;

        public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            // Notifications are only kept in ScheduledNotifications and logged, not handed to the
            // platform; ids count up from 1 with the list's size.
            ScheduledNotifications.Add(_notification);
            string id = "local-notification-" + ScheduledNotifications.Count;
            Debug.Log("Notification " + id + " scheduled for " + _notification.FireDate.ToString("u") + ": " + _notification.AlertBody);
            return id;
        }
    }
}
