/*
 * Connects the game to Google in-app billing results by subscribing handlers to the static
 * GoogleIABManager events while enabled and removing them when disabled. Most handlers only log
 * what they receive. Purchase outcomes are passed on to the GameBasic component on the object
 * tagged "GameState", which Start looks up once. A success reaches it through a coroutine after a
 * 3 second wait, while a failure reaches it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoogleIABEventListener : MonoBehaviour
{
    /// <summary>
    /// Object tagged "GameState", looked up once in Start and never refreshed; when no such object
    /// exists, purchase results are only logged.
    /// </summary>
    private GameObject m_sender;
    private void OnEnable()
    {
        // Listen to all events
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    /// <summary>
    /// The events are static, so they keep a delegate to this component until it is removed;
    /// unsubscribing here stops calls into a disabled or destroyed listener.
    /// </summary>
    private void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent; 
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }
    
    void Start(){
         m_sender=GameObject.FindWithTag("GameState");
    }
    
    void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
    }
    
    void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }
    
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log("queryInventorySucceededEvent");
        // Dumps both lists to the log; inventory results are not passed to the game.
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);
    }


    void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
    }
    
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    /// <summary>
    /// Waits 3 seconds before delivering the purchase, then looks up GameBasic on every call;
    /// m_sender is checked only after the wait, so a sender missing at that moment drops the
    /// result.
    /// </summary>
    IEnumerator success_purchaseEvent(GooglePurchase purchase)
    {
        yield return new WaitForSeconds(3);
        if(m_sender!=null){
            GameBasic sender=m_sender.GetComponent<GameBasic>();
            sender.success_purchase(purchase);
        }
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        // The coroutine runs on this component, so delivery of the success depends on this
        // listener staying alive for the 3 seconds.
        StartCoroutine(success_purchaseEvent(purchase));
    }
    
    
    void purchaseFailedEvent(string error)
    {
        Debug.Log("purchaseFailedEvent: " + error);
        
        // Failures are passed on without the delay used for successes.
        if(m_sender!=null){
            GameBasic sender=m_sender.GetComponent<GameBasic>();
            sender.failed_purchase(error);
        }
    }
    
    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }


    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

}
