/*
 * Runs a panel that sends the user to the app's store listing and then thanks them. RateUs opens
 * the URI_RATE link and calls SetThanks. SetThanks hides this panel, shows panelThanks and fills
 * textRandomThanks with a compliment picked at random from thanksMessages.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelHelpUs : MonoBehaviour {

    public AdsUnity ads;
    public Button btAds;
    public GameObject panelThanks;
    public Text textRandomThanks;
    public Text textRate;

    const string URI_RATE = "https://play.google.com/store/apps/details?id=com.belvelin.plotgrapher"; //ссылка на происание игры в стор
    const string URI_OTHER_APPS = "https://play.google.com/store/apps/developer?id=BelveLin"; //ссылка на страницу с другими приложениями

    /// <summary>
    /// Compliments shown after rating; entries can be added or removed freely, since the random
    /// pick reads the array's length.
    /// </summary>
    string[] thanksMessages = new string[]
    {
        "You are awesome!",
        "You are beautifull!",
        "You are impressive!",
        "Your smile is contagious.",
        "You are incredible!",
        "You look great today.",
        "You're a smart cookie.",
        "I bet you make babies smile.",
        "You have impeccable manners.",
        "I like your style.",
        "You have the best laugh.",
        "I appreciate you.",
        "You are the most perfect you there is.",
        "Your perspective is refreshing.",
        "You're an awesome friend.",
        "You light up the room.",
        "You deserve a hug right now.",
        "You should be proud of yourself.",
        "You're more helpful than you realize.",
        "You have a great sense of humor.",
        "You've got all the right moves!",
        "Your kindness is a balm to all who encounter it.",
        "On a scale from 1 to 10, you're an 11.",
        "You're even more beautiful on the inside than you are on the outside.",
        "You have the courage of your convictions.",
        "Your eyes are breathtaking.",
        "You're like sunshine on a rainy day.",
        "You bring out the best in other people.",
        "You're a great listener.",
        "Everything would be better if more people were like you!",
        "You were cool way before hipsters were cool.",
        "Hanging out with you is always a blast.",
        "You smell really good.",
        "Being around you makes everything better!",
        "Colors seem brighter when you're around.",
        "You're more fun than a ball pit filled with candy. (And seriously, what could be more fun than that?)",
        "That thing you don't like about yourself is what makes you so interesting.",
        "You're wonderful.",
        "You have cute elbows. For reals! (You're halfway through the list. Don't stop now! You should be giving at least one awesome compliment every day!)",
        "Jokes are funnier when you tell them.",
        "You're better than a triple-scoop ice cream cone. With sprinkles.",
        "Your bellybutton is kind of adorable.",
        "Your hair looks stunning.",
        "You're one of a kind!",
        "You're inspiring.",
        "If you were a box of crayons, you'd be the giant name-brand one with the built-in sharpener.",
        "You should be thanked more often. So thank you!!",
        "Our community is better because you're in it.",
        "Someone is getting through something hard right now because you've got their back. ",
        "You have the best ideas.",
        "You always know how to find that silver lining.",
        "Everyone gets knocked down sometimes, but you always get back up and keep going.",
        "You're a candle in the darkness.",
        "You're a great example to others.",
        "Being around you is like being on a happy little vacation.",
        "You always know just what to say.",
        "You could survive a Zombie apocalypse.",
        "You're more fun than bubble wrap.",
        "When you make a mistake, you fix it.",
        "Who raised you? They deserve a medal for a job well done.",
        "You're great at figuring stuff out.",
        "Your voice is magnificent.",
        "The people you love are lucky to have you in their lives.",
        "You're like a breath of fresh air.",
        "You're gorgeous",
        "You're so thoughtful.",
        "Your creative potential seems limitless.",
        "Somehow you make time stop and fly at the same time.",
        "You seem to really know who you are.",
        "Any team would be lucky to have you on it.",
        "I bet you do the crossword puzzle in ink.",
        "Babies and small animals probably love you.",
        "There's ordinary, and then there's you.",
        "You're someone's reason to smile.",
        "You're even better than a unicorn!",
        "You have a good head on your shoulders.",
        "You're really something special.",
        "You're a gift to those around you."
    };
	
	void Start () {
    }

    private void OnEnable()
    {
    }

    public void ShowAds()
    {
    }

    void OnAdsLoaded(bool isOk)
    {
    }

    /// <summary>
    /// The thanks panel is shown right after the link is handed to the system; nothing here checks
    /// whether a rating was left.
    /// </summary>
    public void RateUs()
    {
        Application.OpenURL(URI_RATE);
        SetThanks();
    }

    /// <summary>
    /// This panel is deactivated first, so panelThanks must not be a child of it, or it would stay
    /// hidden in the hierarchy.
    /// </summary>
    void SetThanks()
    {
        gameObject.SetActive(false);
        panelThanks.SetActive(true);
        // Random.Range with int arguments excludes the upper bound, so with n messages the index
        // runs from 0 to n-1.
        textRandomThanks.text = thanksMessages[Random.Range(0, thanksMessages.Length)];
    }
}
