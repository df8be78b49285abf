/*
 * Builds a digit challenge and checks an answer against it. CreateRequest returns a pair: the key
 * holds the digits the user must give, and the value holds the larger drawn set the key is taken
 * from.
 */
using System.Collections.Generic;

namespace MelriRa
{
    public class ParentalControlWrapper : IParentalControl
    {
        private readonly int[] _digts = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        public object CreateRequest(params object[] args)
        {
            // args must hold two ints: how many digits the user must give, then how many to draw
            // in total. The total cannot exceed the number of indices returned for the ten digits.
            int countUserDigts = (int)args[0];
            int countAllDigts = (int)args[1];
            int[] indices = Evrofen.Randomizer.RandomIndices(_digts.Length);

            List<int> userRequest = new List<int>();
            List<int> helpRequest = new List<int>();
            for (int i = 0; i < countAllDigts; i++)
            {
                int index = indices[i];
                // The key is the first countUserDigts drawn digits, so it is always a prefix of
                // the value. For example, 3 and 5 give a key of 3 digits and a value of 5 digits.
                if (userRequest.Count < countUserDigts)
                {
                    userRequest.Add(_digts[index]);
                }
                helpRequest.Add(_digts[index]);
            }

            return new KeyValuePair<List<int>, List<int>>(userRequest, helpRequest);
        }

        public bool CheckAnswer(object answer, object request)
        {
            List<int> answerList = (List<int>)answer;
            KeyValuePair<List<int>, List<int>> requestTemp = (KeyValuePair<List<int>, List<int>>)request;

            if (answerList.Count != requestTemp.Key.Count)
            {
                return false;
            }

            // Order is not compared; each answered digit only has to appear in the key.
            for (int i = 0; i < answerList.Count; i++)
            {
                int digt = answerList[i];
                if (!requestTemp.Key.Contains(digt))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
