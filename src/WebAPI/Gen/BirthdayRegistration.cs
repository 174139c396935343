/*
 * Session request to /player/birthday_registration.php that sends the birthday as a single int
 * form field; the response adds nothing to SessionResponse.
 */
namespace WebAPI.Gen
{
    public class BirthdayRegistration : GenAPI<BirthdayRegistration.BirthdayRegistrationResponse>
    {
        public BirthdayRegistration(int birthday)
        {
            useSession = true;
            url = "/player/birthday_registration.php";
            AddFormField("birthday", birthday);
        }
        public class BirthdayRegistrationResponse : SessionResponse
        {
            public BirthdayRegistrationResponse() {}
        }
    }
}
